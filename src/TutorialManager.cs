using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Manager class to prevent overlapping tutorials
/// </summary>
public class TutorialManager : MonoBehaviour
{
	#region Fields

	/// <summary>
	/// Reference to object that has the tutorials you are queueing
	/// </summary>
	/// <remarks>
	/// If m_tutorialQueue is filled via the Inspector, this object will not matter
	/// </remarks>
	[SerializeField]
	[Tooltip("Object to search children for tutorials")]
	private GameObject m_tutorialObject;


	/// <summary>
	/// Prints log info about the Tutorial Manager
	/// </summary>
	[Tooltip("Prints log info about the Tutorial Manager")]
	[SerializeField]
	private bool m_printDebugLog;


	/// <summary>
	/// Flags if in battle scene, used for initial delay
	/// </summary>
	[SerializeField]
	private bool m_battleScene;


	/// <summary>
	/// Flags if we're set up
	/// </summary>
	private bool m_initialized;


	/// <summary>
	/// Time to give tutorials to initialize before checking if they are ready to start
	/// </summary>
	[SerializeField]
	[Tooltip("Time to give tutorials to initialize before checking if they are ready to start")]
	private float m_waitTimeCheck = .05f;


	/// <summary>
	/// Tutorial queue
	/// </summary>
	private List<UIPopupController> m_tutorials = new List<UIPopupController>();


	/// <summary>
	/// Reference to tutorial sorter class
	/// </summary>
	private TutorialSort m_tutorialSorter = new TutorialSort();

	#endregion

	
	#region Unity_Functions


	/// <summary>
	/// Unity Awake
	/// </summary>
	void Awake()
	{
		// make sure we have an object to search for tutorials
		if(m_tutorialObject != null)
			FindComponentInChild(m_tutorialObject.transform);

		// sort the tutorial list by their desired priority value
		m_tutorials.Sort(m_tutorialSorter);
	}


	/// <summary>
	/// Finds the desired components in children
	/// </summary>
	/// <param name="child"></param>
	void FindComponentInChild(Transform child)
	{
		// find in children
		for(int i = 0; i < child.childCount; i++)
			FindComponentInChild(child.GetChild(i));

		// store in local list
		UIPopupController controller = child.GetComponent<UIPopupController>();
		if(controller != null && controller.gameObject.activeInHierarchy && controller.enabled)
			m_tutorials.Add(controller);
	}


	/// <summary>
	/// Unity Start
	/// </summary>
	/// <returns></returns>
	IEnumerator Start()
	{
		// wait here before setting our flag as initialized for tutorials
		// currently a safe guard for loading information
		if(m_battleScene)
			yield return new WaitForSeconds(.5f);

		while(!PersistManager.Instance().IsInitialized || !PersistManager.Instance().IsLoaded)
			yield return null;

		yield return new WaitForSeconds(m_waitTimeCheck);
		
		m_initialized = true;
	}


	/// <summary>
	/// Unity Update
	/// </summary>
	void Update()
	{
		// Find the first tutorial that's ready to start and allow it
		if(m_initialized && UIPopupController.m_activeController == null)
		{
			RemoveInactiveTutorials();

			for(int index = 0; index < m_tutorials.Count; index++)
			{
				UIPopupController tutorial = m_tutorials[index];
				if(tutorial.TutorialReadyToStart)
				{
					tutorial.PermissionToStart = true;

					m_tutorials.Remove(tutorial);
					break;
				}
			}
		}

		// Debug Log
		if(m_printDebugLog)
		{
			m_printDebugLog = false;

			string text = string.Empty;
			for(int index = 0; index < m_tutorials.Count; index ++)
				text += m_tutorials[index].name + ", ";

			Platform.Logging.Logger.LogStatus("TutorialManager", "<color=cyan>Tutorials in queue: " + text + "</color>");
		}
	}
	

	/// <summary>
	/// Removes all tutorials in the list that are no longer active
	/// </summary>
	private void RemoveInactiveTutorials()
	{
		for (int index = m_tutorials.Count - 1 ; index >= 0 ; index--)
		{
			UIPopupController tutorial = m_tutorials[index];
			if(!tutorial.enabled)
			{
				m_tutorials.Remove(tutorial);
			}
		}
	}

	#endregion

	#region Helper Classes

	public class TutorialSort : IComparer<UIPopupController>
	{
		/// <summary>
		/// Compares the first tutorial to the second to find which has a higher priority
		/// </summary>
		/// <param name="a_first"></param>
		/// <param name="a_second"></param>
		/// <returns></returns>
		public int Compare(UIPopupController a_first, UIPopupController a_second)
		{
			return a_first.Priority.CompareTo(a_second.Priority);
		}
	}
	#endregion

}
