/*
 * Shows the parent Character's buffs and debuffs as indicators that swing side to side around the
 * owner. Start finds the Character and calls UpdateStatusEffects. That method is not polled, so
 * callers rerun it when the character's m_Buffs or m_Debuffs change; it destroys displays whose
 * buff is gone and adds one for each undisplayed buff. Each display holds an icon Image, when the
 * buff has a sprite, and a Text showing the buff's Duration, refreshed through OnDurationChanged.
 * Update moves each indicator along a sine of its angle and fades it by the cosine, scaled by an
 * alpha shared by every instance.
 */
using System.Collections.Generic;
using Platform.Logging;
using UnityEngine;
using UnityEngine.UI;

public class StatusEffectUI : MonoBehaviour
{
	
	[Tooltip("Rotation velocity in degrees per second.")]
	public float m_fRotationVelocity = 30f;
	public Vector3 m_vQuadPosition = new Vector3(0f, 0f, -1f);

	public Font m_DurationTextFont;

    /// <summary>
    /// Amplitude of the sideways swing. AddBuffDisplay overwrites it with the width of a
    /// BoxCollider2D on this object or its parent, or with m_vQuadPosition.z when none is found.
    /// </summary>
    public float m_rotationSize = 2f;
    
    /// <summary>
    /// One indicator: the buff shown, its root GameObject, its optional icon and duration text, and
    /// its current angle in degrees, which drives both position and alpha.
    /// </summary>
    class BuffDisplay
	{
		public Buff.Instance m_pBuff;
        public GameObject m_pIndicator;
        public Image m_pImageScript;
        public Text m_pDurationText;
        public float m_fPositionX;
    }

	private Character m_pCharacter;
	private List<BuffDisplay> m_BuffDisplayList = new List<BuffDisplay>();

    /// <summary>
    /// Static, so SetEffectAlpha changes the alpha of every StatusEffectUI at once.
    /// </summary>
    private static bool sm_bAlphaChanged;
    private static float sm_fGlobalAlpha = 1f;

   
	public void UpdateStatusEffects()
	{
		// Delete buff displays that are no longer in the character's buff list
		for( int i = 0; i < m_BuffDisplayList.Count; )
		{
			if( this.IsBuffActive( m_BuffDisplayList[ i ].m_pBuff ) == false )
			{
				m_BuffDisplayList[ i ].m_pBuff.OnDurationChanged -= OnBuffDurationChanged;
				GameObject.DestroyImmediate( m_BuffDisplayList[ i ].m_pIndicator );
				m_BuffDisplayList.RemoveAt( i );
			}
			else
			{
				++i;
			}
		}

		// Create new displays for buffs that do not have displays
		foreach( Buff.Instance buff in m_pCharacter.m_Buffs )
		{
			if( !this.IsBuffDisplayed( buff ) )
			{
				this.AddBuffDisplay( buff );
			}
		}

		foreach( Buff.Instance buff in m_pCharacter.m_Debuffs )
		{
			if( !this.IsBuffDisplayed( buff ) )
			{
				this.AddBuffDisplay( buff );
			}
		}
	}

    public static void SetEffectAlpha(float a_fAlpha)
    {
        sm_bAlphaChanged = true;
        sm_fGlobalAlpha = a_fAlpha;
    }

	void Start()
	{
		m_pCharacter = GameObjectTools.GetComponentInParent<Character>( transform, true );

		if( m_pCharacter == null )
		{
            throw new System.Exception( "Character component is missing in parent." );
		}

		this.UpdateStatusEffects();
	}
	
	/// <summary>
	/// Detaches from every shown buff's OnDurationChanged so buffs that outlive this component do
	/// not call back into it.
	/// </summary>
	private void OnDestroy()
	{
		for( int i = 0; i < m_BuffDisplayList.Count; ++i )
		{
			m_BuffDisplayList[ i ].m_pBuff.OnDurationChanged -= OnBuffDurationChanged;
		}
	}

	/// <summary>
	/// The angle advances by m_fRotationVelocity per second; x = |size| × sin(angle) and alpha =
	/// clamp01(0.8 − cos(angle)). At 0° alpha is 0 (−0.2 clamped), at 90° x is +size with alpha
	/// 0.8, and at 180° alpha is 1 (1.8 clamped).
	/// </summary>
	void Update()
	{
		for( int i = 0; i < m_BuffDisplayList.Count; ++i )
		{
			BuffDisplay indicator = m_BuffDisplayList[i];

			// Update rotation.
			indicator.m_fPositionX += m_fRotationVelocity * Time.deltaTime;
			Vector3 position = indicator.m_pIndicator.transform.localPosition;
			float translationX = Mathf.Sin(indicator.m_fPositionX * Mathf.Deg2Rad);
			position.x = Mathf.Abs(m_rotationSize) * translationX;
			indicator.m_pIndicator.transform.localPosition = position;

			float fAlpha = Mathf.Clamp01(-Mathf.Cos( indicator.m_fPositionX * Mathf.Deg2Rad ) + 0.8f );
			if ( indicator.m_pImageScript != null )
			{
				Color originalVectColor = indicator.m_pImageScript.color;
				originalVectColor.a = sm_fGlobalAlpha * fAlpha;
				indicator.m_pImageScript.color = originalVectColor;
			}
			if ( indicator.m_pDurationText != null )
			{
				Color originalTextColor = indicator.m_pDurationText.color;
				originalTextColor.a = sm_fGlobalAlpha * fAlpha;
				indicator.m_pDurationText.color = originalTextColor;
			}

		}
	}

    void LateUpdate()
    {
        if (sm_bAlphaChanged == true)
        {
            sm_bAlphaChanged = false;

        }
    }

	/// <summary>
	/// Matches by reference against both the buff and the debuff lists.
	/// </summary>
	bool IsBuffActive( Buff.Instance a_pBuff )
	{
		foreach( Buff.Instance pBuff in m_pCharacter.m_Buffs )
		{
			if( pBuff == a_pBuff )
			{
				return true;
			}
		}
		foreach( Buff.Instance pBuff in m_pCharacter.m_Debuffs )
		{
			if( pBuff == a_pBuff )
			{
				return true;
			}
		}
		return false;
	}

	bool IsBuffDisplayed( Buff.Instance a_pBuff )
	{
		for( int i = 0; i < m_BuffDisplayList.Count; ++i )
		{
			if( m_BuffDisplayList[ i ].m_pBuff == a_pBuff )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Builds a root named after the buff under this transform, plus an Image child at
	/// m_vQuadPosition scaled 2. It adds a duration Text scaled 0.01 with font size 64 and a (2,
	/// −2) shadow, parented to the image, or to the root when there is no icon.
	/// </summary>
	void AddBuffDisplay( Buff.Instance a_pBuff )
	{
		BuffDisplay indicatorItem = new BuffDisplay();
        indicatorItem.m_pBuff = a_pBuff;
        indicatorItem.m_pIndicator = new GameObject(a_pBuff.m_pBuff.name);
        indicatorItem.m_pIndicator.transform.SetParent(transform, false);

        //Get the size of this contait collider. 
        //Advance the container container the width of the collider. 
        //This will keep the container always orbiting the container, despite the container size.
        m_rotationSize = m_vQuadPosition.z;
        BoxCollider2D prefabCollider = transform.GetComponent<BoxCollider2D>();
        if (prefabCollider == null && transform.parent != null)
        {
            prefabCollider = transform.parent.GetComponent<BoxCollider2D>();
        }
        if (prefabCollider != null)
        {
            Bounds col = prefabCollider.bounds;
            // Extents are half sizes, so doubling gives the collider's full world width.
            m_rotationSize = (col.extents.x * 2f);
        }

        //Attach the buff or debuff indicator
        GameObject buffObject = null;
        if (a_pBuff != null && a_pBuff.m_pBuff != null && a_pBuff.m_pBuff.m_SpriteIcon != null)
        {
            buffObject = new GameObject("Image");
            Image buffQuad = buffObject.AddComponent<Image>();
            buffQuad.sprite = a_pBuff.m_pBuff.m_SpriteIcon;
            indicatorItem.m_pImageScript = buffQuad;

            buffObject.transform.localPosition = m_vQuadPosition;
            buffObject.transform.SetParent(indicatorItem.m_pIndicator.transform);

            RectTransform imageRect = buffObject.GetComponent<RectTransform>();
            imageRect.anchoredPosition3D = m_vQuadPosition;
            imageRect.localRotation = Quaternion.identity;
            imageRect.localScale = new Vector3(2.0f, 2.0f, 2.0f);
            imageRect.sizeDelta = Vector2.one;
        }
        else
        {

            // Without an icon only the duration text is added.
            Platform.Logging.Logger.LogCritical( "StatusEffectUI", "No image data set for buff. No buff will be displayed.");
        }


        //Attach the tick indicator.
        GameObject counterObject = new GameObject("Text");
        Text timerText = counterObject.AddComponent<Text>();
        indicatorItem.m_pDurationText = timerText;
        timerText.text = a_pBuff.Duration.ToString();
        timerText.fontSize = 64;
        timerText.alignment = TextAnchor.MiddleCenter;
        timerText.horizontalOverflow = HorizontalWrapMode.Overflow;
        timerText.verticalOverflow = VerticalWrapMode.Overflow;
        timerText.font = m_DurationTextFont;
        
        Vector3 timerPos = Vector3.zero;
        timerPos.x = 0.3f;
        timerPos.y = -0.3f;
        counterObject.transform.localPosition = timerPos;
        if (buffObject == null)
        {
            counterObject.transform.SetParent(indicatorItem.m_pIndicator.transform);
        }
        else
        {
            counterObject.transform.SetParent(buffObject.transform);
        }

        RectTransform timerRect = counterObject.GetComponent<RectTransform>();
        timerRect.anchoredPosition3D = timerPos;
        timerRect.localRotation = Quaternion.identity;
        timerRect.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        timerRect.sizeDelta = Vector2.one;
        Shadow timerShadow = counterObject.AddComponent<Shadow>();
        Vector2 shadowPos = timerShadow.effectDistance;
        shadowPos.x = 2.0f;
        shadowPos.y = -2.0f;
        timerShadow.effectDistance = shadowPos;


        a_pBuff.OnDurationChanged += OnBuffDurationChanged;

		m_BuffDisplayList.Add( indicatorItem );

        //Reposition the existing buff/debuffs based on the new number of indicators
        if (m_BuffDisplayList.Count > 1)
        {
            // Spreads all angles evenly from the first indicator's local y euler angle: with three
            // indicators the step is 120°, giving start, start + 120 and start + 240.
            float rotationIncrement = (360.0f / m_BuffDisplayList.Count);
            float startingRotation = m_BuffDisplayList[0].m_pIndicator.transform.localEulerAngles.y;
            for (int i = 0; i < m_BuffDisplayList.Count; ++i)
            {
                m_BuffDisplayList[i].m_fPositionX = startingRotation;
                startingRotation += rotationIncrement;
            }
        }
	}


	/// <summary>
	/// Updates the text of the first display showing the changed buff; the flag stops the loop
	/// after the match.
	/// </summary>
	void OnBuffDurationChanged( Buff.Instance a_buffChanged )
	{
		bool wasBuffFound = false;
		for( int i = 0; i < m_BuffDisplayList.Count && wasBuffFound == false; ++i )
		{
			if( m_BuffDisplayList[ i ].m_pBuff == a_buffChanged )
			{
				wasBuffFound = true;
				m_BuffDisplayList[ i ].m_pDurationText.text = m_BuffDisplayList[ i ].m_pBuff.Duration.ToString();
			}
		}
	}




	/// <summary>
	/// Builds a 2×2 quad in the XY plane from four corner vertices and two triangles, with UVs from
	/// 0 to 1 and normals facing −z.
	/// </summary>
	static Mesh CreateQuad()
	{
		Mesh mesh = new Mesh();
		
		// x, y, z
		Vector3[] vertices = new Vector3[]
		{
			new Vector3(1f, 1f, 0f),
			new Vector3(1f, -1f, 0f),
			new Vector3(-1f, 1f, 0f),
			new Vector3(-1f, -1f, 0f)
		};
		
		Vector3[] normals = new Vector3[]
		{
			new Vector3(0f, 0f, -1f),
			new Vector3(0f, 0f, -1f),
			new Vector3(0f, 0f, -1f),
			new Vector3(0f, 0f, -1f)
		};
		
		Vector2[] uvs = new Vector2[]
		{
			new Vector2(1f, 1f),
			new Vector2(1f, 0f),
			new Vector2(0f, 1f),
			new Vector2(0f, 0f)
		};
		
		int[] triangles = new int[]
		{
			0, 1, 2,
			2, 1, 3
		};
		
		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.triangles = triangles;
		mesh.normals = normals;
		
		return mesh;
	}

}
