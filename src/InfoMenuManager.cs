/*
 * Runs a sideways-sliding carousel of info panels, which are the children of Informations. Start
 * collects each child's RectTransform in child order, and the Go methods move a current index with
 * wraparound. They activate that panel and ask the TargetPosition to slide to the index times
 * -1920. DisableEventInfos hides every panel except the current one. AddInfo, run from the context
 * menu, clones the template as a new last child placed 1920 units past the previous one and keeps
 * the list and count in step.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class InfoMenuManager : MonoBehaviour {

	public TargetPosition Informations;

	public GameObject InfosTemplate;

	/// <summary>
	/// Index of the panel in view; starts at 0 to match SetTarget(0) in Start.
	/// </summary>
	private int _currentInfo;

	/// <summary>
	/// Panel count, kept equal to _eventInfos.Count by Start and AddInfo.
	/// </summary>
	private int _maxInfo;

	private List<RectTransform> _eventInfos;

	// Use this for initialization
	void Start () {
		_eventInfos = new List<RectTransform>();

		_maxInfo = Informations.transform.childCount;

		Informations.SetTarget(0);

		for (int i = 0; i < _maxInfo; i++)
		{
			_eventInfos.Add(Informations.transform.GetChild(i).GetComponent<RectTransform>());
		}

	}
	
	// Update is called once per frame
	void Update () {

	}

	public void GoNextInfo()
	{
		_currentInfo++;
		// Past the last panel it wraps to 0 through GoToInfo, which also resets the index.
		if (_currentInfo >= _maxInfo)
		{
			_currentInfo = 0;
			GoToInfo(0);
		}
		else
		{
			_eventInfos[_currentInfo].gameObject.SetActive(true);
			// Panel n sits at x = n * 1920 inside the container, so shifting the container by -n *
			// 1920 brings it into view; panel 2 gives -3840.
			Informations.SetTarget(_currentInfo * (-1920));
		}
	}

	public void GoPreviousInfo()
	{
		_currentInfo--;
		if (_currentInfo < 0)
		{
			// Before the first panel it wraps to the last.
			_currentInfo = _maxInfo - 1;
			GoToInfo(_maxInfo - 1);
		}
		else
		{
			_eventInfos[_currentInfo].gameObject.SetActive(true);
			Informations.SetTarget(_currentInfo * (-1920));
		}
	}

	public void GoToInfo(int index)
	{
		// Out-of-range indices are ignored and leave the current panel unchanged.
		if (index >= 0 && index < _maxInfo)
		{
			_currentInfo = index;
			_eventInfos[index].gameObject.SetActive(true);
			Informations.SetTarget(index * (-1920));
		}
	}

	public void OpenURL(string url)
	{
		Application.OpenURL(url);
	}

	public void DisableEventInfos()
	{
		for (int i = 0; i < _eventInfos.Count; i++)
		{
			// The current panel is skipped so the visible one stays active.
			if (i == _currentInfo)
				continue;
			_eventInfos[i].gameObject.SetActive(false);
		}
	}

	[ContextMenu("AddEventInfos")]
	public void AddInfo()
	{
		GameObject infoNew = Instantiate(InfosTemplate, Vector3.zero, Quaternion.identity, Informations.transform);
		// childCount already includes the new clone, so minus one is its index; a third panel
		// lands at x = 3840, matching the -3840 slide target.
		infoNew.transform.localPosition = new Vector3((Informations.transform.childCount - 1) * (1920), -40, 0);

		// The template's first three children must carry TextMeshProUGUI components, filled in
		// this order.
		infoNew.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "BALABLABLABLABLABALABLA BLABLABLABALABLABLABLABLABALABLA BLABLABLABALABLABLABLABLA BALABLABLABLABLABALABLABLABLABLA";
		infoNew.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = "www.blablabla.com";
		infoNew.transform.GetChild(2).GetComponent<TextMeshProUGUI>().text = "08 OKTOBER 2018";

		_eventInfos.Add(infoNew.GetComponent<RectTransform>());
		_maxInfo++;
	}
}
