/*
 * Tweens a text object's local position, scale and text alpha in straight lines over m_TweenTime,
 * each part switched by its own flag, then destroys the object. OnDestroying fires from OnDestroy.
 * SetupValues captures the start values, either from the object's current state or from the
 * inspector values. It runs in Start, or after the delay counts down in Update if m_startTweenTime
 * is positive. SetupValues also finds the Text and may shrink m_EndScale so the final width fits
 * m_maxScaledWidth.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Text behaviour class used to enable more complex animation with text
/// </summary>
public class TextTweenBehavior : MonoBehaviour
{
	public delegate void OnDestroyingDelegate(GameObject a_this);
	public OnDestroyingDelegate OnDestroying;

	public float m_TweenTime = 1.5f;

	public	bool		m_tweenPosition	= true;
	public	bool		m_startWithObjectsCurrentPosition = true;
	public Vector3	m_StartPos	= new Vector3(0,0,0);
	public Vector3	m_EndPos	= new Vector3(0,100,0);

	public	bool		m_tweenScale	= true;
	public	bool		m_startWithObjectsCurrentScale = true;
	public Vector3	m_StartScale = new Vector3(1,1,1);
	public Vector3	m_EndScale = new Vector3(1,1,1);

	public bool			m_tweenAlpha	= true;
	public bool			m_startWithObjectsCurrentAlpha = true;
	public float		m_fStartAlpha = 1.0f;
	public float		m_fEndAlpha = 0;

	// Value that the framework can use to control when the tween starts. This is
	// supposed to allow more complicated animation scripts to be made while still being to use this tween script as a building block
	public float m_startTweenTime;

	public float m_Elapsed;

	// If non-zero, this will scale down the text until the preferrred width is at max this and it will stretch (in the horizontal direction)
	public int	 m_maxScaledWidth	= 0;

	public	bool	m_destroyObjectOnCompletion = true;

	private Vector3 m_StartingPos;
	private Vector3 m_StartingScale;

	private Text	m_Text;
	private float	m_StartingAlpha;

	private float m_elapsedStartTime;

	private void Start()
	{
		if (m_startTweenTime > 0.0f)
		{
			return;
		}

		SetupValues();
		Tween(0.0f);
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	void OnDestroy()
	{
		// This fires on any destruction, including the one from Update, so listeners learn when
		// the text goes away.
		if (this.OnDestroying != null)
		{
			this.OnDestroying(gameObject);
		}
	}

	void SetupValues()
	{
		// If a start position is set and we want to start at it then go and move this
		// object to their
		if (m_startWithObjectsCurrentPosition)
		{
			m_StartingPos = transform.localPosition;
		}
		else
		{
			m_StartingPos = m_StartPos;
		}
		
		// If a start scale is set and we want to start at it then go and scale this
		// object to it
		if (m_startWithObjectsCurrentScale)
		{
			m_StartingScale = transform.localScale;
		}
		else
		{
			m_StartingScale = m_StartScale;
		}

		// Grab the text component Note I'm assuming this is a text box (although could be more generic)
		m_Text = gameObject.GetComponent<Text>();
		// If the object itself has no Text, the first Text found under it is used.
		if (m_Text == null)
		{
			m_Text = gameObject.GetComponentInChildren<Text>();
		}
		
		// If a start alpha is set and we want to start at it then go and apply to
		// set the alpha initially. Note this is on the text components alpha, so
		// only valid if this object contains a Text
		if (m_startWithObjectsCurrentAlpha)
		{
			// Without a Text, m_StartingAlpha keeps its old value, but the alpha tween also needs
			// a Text, so nothing uses it.
			if (m_Text != null)
			{
				m_StartingAlpha = m_Text.color.a;
			}
		}
		else
		{
			m_StartingAlpha = m_fStartAlpha;
		}

		// If this is a text object we can control the scale to keep its width below a certain maximum
		if (m_Text != null && m_maxScaledWidth > 0 && m_tweenScale)
		{
			// Size we will be at with the unmodified end scale
			float fEndingWidth = m_maxScaledWidth / m_Text.preferredWidth;

			// With a max of 200 and a preferred width of 400, the fitting scale is 0.5. With
			// m_EndScale.x at 1, the fraction is 0.5 and the whole end scale is halved, so the
			// text ends 200 wide. A preferred width of 0 makes the fitting scale infinite, so
			// nothing shrinks.
			if (fEndingWidth < m_EndScale.x)
			{
				float fShrinkFraction = fEndingWidth / m_EndScale.x;

				// Do the same math we're doing below except we will do it once now
				m_EndScale *= fShrinkFraction;
			}
		}
	}

	void Tween(float a_time)
	{
		// Note that this will overwrite the original starting scale, position, etc. after
		// the first tween update
		if (m_tweenPosition)
		{
			// The movement is m_EndPos minus the inspector m_StartPos, added to the captured
			// start. With the defaults (0,0,0) and (0,100,0), the text rises 100 units from
			// wherever it began.
			transform.localPosition = m_StartingPos + (m_EndPos - m_StartPos) * a_time;
		}

		if (m_tweenScale)
		{
			// The scale change is likewise measured from m_StartScale. If the start scale is 1 and
			// the end scale was shrunk to 0.5, the result is 1 - 0.5 × a_time.
			transform.localScale = m_StartingScale + (m_EndScale - m_StartScale) * a_time;
		}

		if (m_tweenAlpha && m_Text != null)
		{
			Color tempColor = m_Text.color;
	
			tempColor.a = m_StartingAlpha + (m_fEndAlpha - m_StartingAlpha) * a_time;

			m_Text.color = tempColor;
		}
	}

	private void Update ()
	{
		// With m_startTweenTime at 0 this branch is skipped. With 0.5 the tween waits 0.5 s, start
		// values are captured on the frame the delay ends, and tweening begins on the next frame.
		if (m_elapsedStartTime < m_startTweenTime)
		{
			m_elapsedStartTime += Time.deltaTime;
			if (m_elapsedStartTime >= m_startTweenTime)
			{
				SetupValues();
			}

			return;
		}

		m_Elapsed += Time.deltaTime;

		if (m_Elapsed < m_TweenTime)
		{
			float time = m_Elapsed / m_TweenTime;

			Tween(time);
		}
		else
		{
			// With destruction off, the object stays where the last tween frame left it, and
			// m_Elapsed keeps growing.
			if (m_destroyObjectOnCompletion)
			{
				Destroy(gameObject);
			}
		}
	}
}
