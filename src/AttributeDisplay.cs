/*
 * Spawns the serialized attribute prefab as a child of this object at start and stretches it to
 * fill this rect. In the editor, it draws the prefab's icon as a gizmo over this object's
 * screen-space bounds, which GetScreenRect computes.
 */
using UnityEngine;

public class AttributeDisplay : MonoBehaviour 
{
	[SerializeField]
	protected AttributeDisplayPrefab m_attributePrefab = null;

	private GameObject m_prefabInstance = null;

	void Start()
	{
		m_prefabInstance = Object.Instantiate(m_attributePrefab.gameObject) as GameObject;

		if (m_prefabInstance != null)
		{
			RectTransform prefabInstanceRect = m_prefabInstance.transform as RectTransform;
			// SetParent with false keeps the prefab's local values, and zero offsets then make it
			// fill the parent rect between its own anchors.
			m_prefabInstance.transform.SetParent(transform,false);
		
			prefabInstanceRect.offsetMin = new Vector2(0,0);
			prefabInstanceRect.offsetMax = new Vector2(0,0);
		}
	}

	void OnDrawGizmos()
	{
		Texture icon = null;
		if (m_attributePrefab != null)
		{
			icon = m_attributePrefab.GetIconTexture();
		}

		Rect rect = GetScreenRect(transform as RectTransform);

		Gizmos.DrawGUITexture(rect, icon);
	}

	public Rect GetScreenRect(RectTransform rectTransform)
	{
		Vector3[] corners = new Vector3[4];
		rectTransform.GetWorldCorners(corners);

		// Starting at opposite infinities lets the first corner set all four bounds. The result is
		// the axis-aligned box around the four projected corners, so a rotated rect gives a box
		// that encloses it.
		float xMin = float.PositiveInfinity;
		float xMax = float.NegativeInfinity;
		float yMin = float.PositiveInfinity;
		float yMax = float.NegativeInfinity;
		for (int i = 0; i < 4; i++)
		{
			// For Canvas mode Screen Space - Overlay there is no Camera; best solution I've found
			// is to use RectTransformUtility.WorldToScreenPoint) with a null camera.
			Vector3 screenCoord = RectTransformUtility.WorldToScreenPoint(null, corners[i]);
			if (screenCoord.x < xMin){ xMin = screenCoord.x; }
			if (screenCoord.x > xMax){ xMax = screenCoord.x; }
			if (screenCoord.y < yMin){ yMin = screenCoord.y; }
			if (screenCoord.y > yMax){ yMax = screenCoord.y; }
		}
		Rect result = new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
		return result;
	}
}
