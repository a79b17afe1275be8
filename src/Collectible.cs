/*
 * Defines a serializable collectible record (name, ID, owned flag) and a spinning world object
 * that carries it. On Start the object waits for DataManager, reads whether its ID is owned and
 * sets the emissive level to match, while a looping coroutine pulses emission and height.
 * GetCollectible notifies MenuController on every call. For an unowned record it also marks it
 * owned, reports the name to Firebase events and DataManager, then plays a rise, scale and glow
 * animation, spawns particles and destroys the object.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class CollectibleSerializable
{
    public string Name;
    public int ID;
    public bool Owned;

    public CollectibleSerializable(string name, int id, bool owned)
    {
        Name = name;
        ID = id;
        Owned = owned;
    }
    public CollectibleSerializable()
    {
        Name = "Default";
        ID = 1;
        Owned = true;
    }
}
public class Collectible : MonoBehaviour
{
    public CollectibleSerializable collectible;
    public GameObject PickupParticles;

    private Material _material = null;

    public Vector3 direction;

    /// <summary>
    /// Peak emissive multiplier. Owned collectibles sit at this value, and the curves scale it.
    /// </summary>
    [Range(0.5f, 5)] public float TargetEmissive = 3;
    /// <summary>
    /// Base length of the pickup animation, in curve time units, before animationSpeed is applied.
    /// </summary>
    [Range(0.5f, 5)] public float AnimationTime = 3;

    public AnimationCurve EmissiveCurve = AnimationCurve.EaseInOut(0.0f, 0.1f, 1f, 1f);
    public AnimationCurve ScaleCurve = AnimationCurve.EaseInOut(0.0f, 0.1f, 1f, 1f);
    public AnimationCurve PositionCurve = AnimationCurve.EaseInOut(0.0f, 0.1f, 1f, 1f);

    public float speed = 10f;
    /// <summary>
    /// Multiplies how fast both animation timers advance, e.g. 2 halves the pickup animation to 1.5
    /// s when AnimationTime is 3.
    /// </summary>
    [Range(0.1f,2)] 
    [SerializeField]
    private float animationSpeed = 1.0f;

    // Start is called before the first frame update
    public void Start()
    {
        _material = GetComponent<Renderer>().material;
        StartCoroutine(WaitForDataHolder());
        StartCoroutine(EmissiveAnimation());
    }

    // Update is called once per frame
    void Update()
    {
        transform.Rotate(direction, speed * Time.deltaTime);
    }

    [ContextMenu("Get Collectible")]
    public void GetCollectible()
    {
        // The menu is told on every touch, even when the collectible was already owned.
        if (MenuController.INSTANCE != null)
            MenuController.INSTANCE.CollectTrophy();

        if (collectible.Owned == false)
        {
            print("Collectible activated !");
            StartCoroutine(ArtifactAnimation());
            //Activate collectible
            collectible.Owned = true;
            if (FirebaseEvents.Instance != null)
                FirebaseEvents.Instance.AddTotem(collectible.Name);
            DataManager.INSTANCE.AddCollectible(collectible);
        }
         else
         {
             Debug.Log("[Score] Trophy already collected");
         }
    }

    IEnumerator WaitForDataHolder()
    {
        // Polls once per frame until the DataManager singleton exists; the stored owned state then
        // overrides the serialized value.
        while (DataManager.INSTANCE == null)
            yield return null;
        collectible.Owned = DataManager.INSTANCE.CheckCollectibleOwned(collectible.ID);
        if (collectible.Owned)
            _material.SetFloat("_EmissiveMultiply", TargetEmissive);
        else
            _material.SetFloat("_EmissiveMultiply", 0.1f);

    }
    IEnumerator ArtifactAnimation()
    {
        Vector3 position = transform.position;
        Vector3 scale = transform.localScale;
        // The curves are sampled at the normalized time/AnimationTime in [0,1). The position curve
        // adds a world Y offset to the starting position, and the scale curve multiplies the
        // starting scale.
        for (float time = 0; time < AnimationTime; time += Time.deltaTime * animationSpeed)
        {
            _material.SetFloat("_EmissiveMultiply", EmissiveCurve.Evaluate(time / AnimationTime) * TargetEmissive);

            transform.position = position + new Vector3(0, PositionCurve.Evaluate(time / AnimationTime), 0);
            transform.localScale = scale * ScaleCurve.Evaluate(time / AnimationTime);
            yield return null;
        }
        // The particles are parented to the collectible, so they are destroyed with it 2 seconds
        // later.
        GameObject go = Instantiate(PickupParticles, transform.position, Quaternion.identity, transform);
        go.transform.localRotation = Quaternion.identity;
        Destroy(gameObject, 2f);
    }

    IEnumerator EmissiveAnimation()
    {
        while(true)
        {
            float emisiveTime = 0;
            // Each cycle lasts about 4 seconds at animationSpeed 1, then restarts at 0. The curve
            // is sampled with the raw time, not a normalized one.
            while (emisiveTime < 4f)
            {
                emisiveTime += Time.deltaTime * animationSpeed;
                _material.SetFloat("_EmissiveMultiply", EmissiveCurve.Evaluate(emisiveTime) * TargetEmissive);
                // Sin of Time.time is mapped from [-1,1] to [0,1], then to 0.02..0.17; for example
                // sin 0 gives 0.095.
                _material.SetFloat("_Height", Mathf.Lerp(0.02f, 0.17f, (Mathf.Sin(Time.time) + 1) / 2));
                yield return null;
            }
            yield return null;
        }
    }
}
