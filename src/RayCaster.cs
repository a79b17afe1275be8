/*
 * Every frame after a start delay, casts a ray from the Rotator and reacts to whatever it hits
 * first. Start reads the caster type from the sibling ActionableBehavior and subscribes to
 * animation-end events. Only Caster objects begin activated, and Update keeps their particles
 * playing. When the ray reaches another RayCaster, either directly or through a layer-14 collider
 * two levels below it, that target is set Active and recorded in this object's CasterActivate
 * list; prisms are also turned, so beams chain from object to object. Desactivate walks that list
 * recursively to switch the chain off, then clears it.
 */
using UnityEngine;

[RequireComponent(typeof(ActionableBehavior))]
public class RayCaster : MonoBehaviour
{
   /// <summary>
   /// Sibling component whose CasterType selects behaviour here and whose CasterActivate list
   /// records the RayCasters this one has switched on.
   /// </summary>
   private ActionableBehavior _actionable;

   /// <summary>
   /// Passed to Physics.Raycast so that only colliders on layers in this mask can stop the beam;
   /// assigned in Start.
   /// </summary>
   private int _layerMask;

   /// <summary>
   /// True while this object emits a beam; Update only raycasts when it is set, and SetParticles
   /// flips it to follow Active.
   /// </summary>
   [SerializeField] private bool _isActivated;


   [SerializeField] private float _timeActivatedLeft;

   [SerializeField] private float _pulseLength = 0.5f;
   private float _pulseCooldown;

   public ParticleSystem Particles;

   public Transform Rotator;

   public Transform ParticleCollider;

   /// <summary>
   /// While true, Update skips the countdown and the raycast; AnimationEnded clears it when an
   /// Animator state's CasterAnimationEnd behaviour fires.
   /// </summary>
   [HideInInspector] public bool AnimPlaying;

   private CasterAnimationEnd[] _castAnimEndBheviours;

   /// <summary>
   /// Seconds that must pass, counted only on frames where the raycast conditions hold, before the
   /// first ray; at 60 fps that is about 180 qualifying frames.
   /// </summary>
   private float _startCooldown = 3f;

   /// <summary>
   /// Set by an upstream RayCaster when its beam reaches this one; SetParticles turns it into the
   /// emitting state.
   /// </summary>
   public bool Active
   {
      get;
      set;
   }

   void Start()
   {
      _layerMask = 18433;

      // Needs an Animator on this object; OnDisable unsubscribes through the same array.
      _castAnimEndBheviours = GetComponent<Animator>().GetBehaviours<CasterAnimationEnd>();
      for(int i = 0; i < _castAnimEndBheviours.Length; i++)
      {
         _castAnimEndBheviours[i].OnCasterAnimationEnd += AnimationEnded;
      }

      _actionable = GetComponent<ActionableBehavior>();

      // Play then Stop leaves the system stopped, so only the Caster branch below or a later
      // SetParticles shows a beam.
      Particles.Play();
      Particles.Stop();

      _pulseCooldown = _pulseLength;

      // Cached once here and read by Update, TurnOn and Desactivate, so a later change to
      // casterType is not seen.
      _type = _actionable.casterType;
      switch(_type)
      {
         case ActionableBehavior.CasterType.Caster:
            // A Caster emits on its own; Prism and Receiver wait for another beam to set Active
            // and call SetParticles.
            _isActivated = true;
            Particles.Play();
            break;
         case ActionableBehavior.CasterType.Prism:
            break;
         case ActionableBehavior.CasterType.Receiver:
            break;
      }
   }

   private void OnDisable()
   {
      for(int i = 0; i < _castAnimEndBheviours.Length; i++)
      {
         _castAnimEndBheviours[i].OnCasterAnimationEnd -= AnimationEnded;
      }
   }


   private ActionableBehavior.CasterType _type;
   
   void Update()
   {
      switch(_type)
      {
         case ActionableBehavior.CasterType.Caster:
            if(!Particles.isPlaying)
               Particles.Play();
            break;
         case ActionableBehavior.CasterType.Prism:
            break;
         case ActionableBehavior.CasterType.Receiver:
            break;
      }

      // Receivers never cast; the countdown and the ray also pause during an animation or while
      // GameController.INSTANCE is null.
      if(_isActivated && _type != ActionableBehavior.CasterType.Receiver && !AnimPlaying && GameController.INSTANCE != null)
      {
         _startCooldown -= Time.deltaTime;
         
         if(_startCooldown < 0)
         {
            RaycastHit hit;
            // Ray of length 20 along the Rotator's local forward, limited to _layerMask.
            if(Physics.Raycast(Rotator.position, Rotator.TransformDirection(Vector3.forward), out hit, 20f, _layerMask))
            {
               // A hit on this object itself or on one of its grandchild colliders ends the frame,
               // so a beam never activates its own source.
               if(hit.transform.parent != null && hit.transform.parent.parent != null && hit.transform.parent.parent == transform)
               {
                  return;
               }

               if(hit.transform != null && hit.transform == transform)
               {
                  return;
               }
               
               Debug.DrawRay(Rotator.position, Rotator.TransformDirection(Vector3.forward) * hit.distance, Color.yellow);

               if(hit.transform.tag != "Player")
               {
                  // Places the particle collider 0.1 beyond the hit point so particles stop there;
                  // a Player hit leaves it where it was.
                  ParticleCollider.localPosition = new Vector3(0, 0.5f, hit.distance + 0.1f);   
               }

               //hit sur un caster
               if(hit.transform.GetComponent<RayCaster>() != null)
               {
                  RayCaster caster = hit.transform.GetComponent<RayCaster>();

                  // Only a target that is not yet Active is switched on, so it is added to
                  // CasterActivate once while it stays Active.
                  if(!caster.Active)
                  {
                     caster.Active = true;

                     caster._actionable.State = true;
                     caster.SetParticles();

                     _actionable.CasterActivate.Add(caster);

                     if(caster.GetComponent<AudioSource>() && caster._isActivated)
                     {
                        StartCoroutine(Helper.WaitAndPlay(caster.GetComponent<AudioSource>(), 0f));
                     }
                     
                     LevelManager.INSTANCE.EnableActionable(caster._actionable.IdMask, ActionableBehavior.ActionableType.Bridge);
                  }
               }
               else if(hit.transform.parent != null && hit.transform.parent.parent != null && hit.transform.parent.parent.GetComponent<RayCaster>() != null && hit.transform.gameObject.layer == 14)
               {
                  // Layer-14 hits on a grandchild collider of another RayCaster; for these two
                  // fixed name pairs, the hit is ignored for the rest of the frame.
                  if(hit.transform.parent.parent.name == "RayPrism (7) Kalambi06" && _actionable.name == "RayPrism (8) Kalambi06")
                     return;
                  
                  if(hit.transform.parent.parent.name == "RayPrism (9) Kalambi06" && _actionable.name == "RayPrism (7) Kalambi06")
                     return;
                  
                  // The target is registered only if it is not already listed, not this object and
                  // not yet Active; TurnOn below still runs on every qualifying frame.
                  if(!_actionable.CasterActivate.Contains(hit.transform.parent.parent.
                     GetComponent<RayCaster>()) && 
                     hit.transform.parent.parent.GetComponent<RayCaster>() != this &&
                     !hit.transform.parent.parent.GetComponent<RayCaster>().Active )
                  {
                     hit.transform.parent.parent.GetComponent<RayCaster>().Active = true;
                     _actionable.CasterActivate.Add(hit.transform.parent.parent.GetComponent<RayCaster>());
                  }
                  
                  // A hit on the child named Collider1 turns the prism to -90 degrees; a hit on
                  // any other child turns it to 0.
                  hit.transform.parent.parent.GetComponent<RayCaster>().TurnOn(
                     hit.transform.name == "Collider1");
               }

               else if(_type == ActionableBehavior.CasterType.Caster && hit.transform.name.Contains("ColliderBlock"))
               {
                  // A Caster beam reaching a collider whose name contains ColliderBlock switches
                  // off the chain it has lit.
                  Desactivate();
               }
            }
            else
            {
               Debug.DrawRay(Rotator.position, Rotator.TransformDirection(Vector3.forward) * 1000f, Color.white);   
               // With no hit, the particle collider is parked 1000 units ahead.
               ParticleCollider.localPosition = new Vector3(0, 0f, 1000f);
            }
         }

      }
   }

   /// <summary>
   /// Only prisms respond: they set the Rotator heading and refresh their particles; other types
   /// ignore the call.
   /// </summary>
   public void TurnOn(bool reversed)
   {
      if(_type == ActionableBehavior.CasterType.Prism)
      {
         Rotator.localEulerAngles = reversed ? new Vector3(0, -90, 0) : new Vector3(0, 0, 0);
         
         SetParticles();
      }
   }

   /// <summary>
   /// Acts only when Active and _isActivated differ, so repeated calls with an unchanged Active do
   /// nothing.
   /// </summary>
   public void SetParticles()
   {
      if(Active && !_isActivated)
      {
         _isActivated = true;
         Particles.gameObject.SetActive(true);
         Particles.Play();
      }
      else if(!Active && _isActivated)
      {
         _isActivated = false;
         Particles.Stop();
         Particles.gameObject.SetActive(false);
      }
   }

   /// <summary>
   /// Prisms and receivers switch themselves off, and a receiver also notifies LevelManager; a
   /// Caster keeps emitting. Each recorded downstream RayCaster is then deactivated, which recurses
   /// through its own list.
   /// </summary>
   public void Desactivate()
   {
      if(_type == ActionableBehavior.CasterType.Prism)
      {
         Active = false;
         
         SetParticles();
      }
      else if(_type == ActionableBehavior.CasterType.Receiver)
      {
         Active = false;
         
         SetParticles();
         LevelManager.INSTANCE.EnableActionable(_actionable.IdMask, ActionableBehavior.ActionableType.Bridge);
      }

      for(int i = 0; i < _actionable.CasterActivate.Count; i++)
      {
         if(_actionable.CasterActivate[i] != this)
         {
            _actionable.CasterActivate[i].Desactivate();
         }
      }

      // Emptying the list lets those targets be registered again the next time a beam reaches
      // them.
      _actionable.CasterActivate.Clear();
   }

   void AnimationEnded()
   {
      AnimPlaying = false;
   }
}
