using System;
using UnityEngine;

/// <summary>
/// One step of a tutorial (UIPopupController.m_steps): the instruction it shows, after m_delay
/// seconds, and how it treats the board and the speaker.
/// </summary>
[Serializable]
public class InstructionPopupParams
{
	[Serializable]
	public class SpeakerParams
	{
		[TemplateIDField(typeof(GameObject), "Speaker", "Speaker prefab.")]
		public int m_speakerTID;
	}

	public LocalizationText m_text = new LocalizationText();
	public float m_delay;
	public bool m_markTutorialAsComplete;
	/// <summary>The step shows a tile move with the hand popup.</summary>
	public bool m_moveTilePath;
	/// <summary>The board takes no input while the step shows.</summary>
	public bool m_lockBoard;
	public bool m_centerOnObject;
	public bool m_useSpeaker;
	public SpeakerParams m_speaker = new SpeakerParams();
}
