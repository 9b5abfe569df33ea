// Engine stand-in: Transform (local position, rotation and scale under a parent, the child list)
// and RectTransform (anchors, pivot and size of a UI element).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		Self = 1
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();
		Vector3 m_localPosition = Vector3.zero;
		Quaternion m_localRotation = Quaternion.identity;
		Vector3 m_localScale = Vector3.one;

		internal virtual void CopyFrom(Transform a_other)
		{
			m_parent = a_other.m_parent;
			m_children = a_other.m_children;
			m_localPosition = a_other.m_localPosition;
			m_localRotation = a_other.m_localRotation;
			m_localScale = a_other.m_localScale;
			if (m_parent != null)
			{
				m_parent.m_children[m_parent.m_children.IndexOf(a_other)] = this;
			}
			foreach (Transform child in m_children)
			{
				child.m_parent = this;
			}
		}

		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_localRotation; }
			set { m_localRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_localRotation.eulerAngles; }
			set { m_localRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.localToWorldMatrix.MultiplyPoint3x4(m_localPosition); }
			set { m_localPosition = m_parent == null ? value : m_parent.worldToLocalMatrix.MultiplyPoint3x4(value); }
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			// Multiplies the scales component by component and ignores the parents' rotations;
			// Unity's lossyScale takes rotated parents into account.
			get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(m_localPosition, m_localRotation, m_localScale);
				return m_parent == null ? local : m_parent.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get { return localToWorldMatrix.inverse; }
		}

		public Vector3 TransformPoint(Vector3 a_position) { return localToWorldMatrix.MultiplyPoint3x4(a_position); }
		public Vector3 InverseTransformPoint(Vector3 a_position) { return worldToLocalMatrix.MultiplyPoint3x4(a_position); }

		/// <summary>
		/// a_relativeTo is ignored and the turn is always applied in local space, which matches
		/// Unity only for Space.Self.
		/// </summary>
		public void Rotate(Vector3 a_eulerAngles, Space a_relativeTo = Space.Self)
		{
			m_localRotation = m_localRotation * Quaternion.Euler(a_eulerAngles);
		}

		public void Rotate(float a_x, float a_y, float a_z, Space a_relativeTo = Space.Self)
		{
			Rotate(new Vector3(a_x, a_y, a_z), a_relativeTo);
		}

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform current = this;
				while (current.m_parent != null)
				{
					current = current.m_parent;
				}
				return current;
			}
		}

		public int childCount
		{
			get { return m_children.Count; }
		}

		public void SetParent(Transform a_parent)
		{
			SetParent(a_parent, true);
		}

		public void SetParent(Transform a_parent, bool a_worldPositionStays)
		{
			if (a_parent == m_parent)
			{
				return;
			}
			for (Transform check = a_parent; check != null; check = check.m_parent)
			{
				if (check == this)
				{
					Debug.LogError("Cannot parent " + name + " under its own child");
					return;
				}
			}
			bool wasActive = gameObject.activeInHierarchy;
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			if (m_parent != null)
			{
				m_parent.m_children.Remove(this);
			}
			m_parent = a_parent;
			if (m_parent != null)
			{
				m_parent.m_children.Add(this);
			}
			if (a_worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				Vector3 parentScale = m_parent == null ? Vector3.one : m_parent.lossyScale;
				m_localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
			}
			bool isActive = gameObject.activeInHierarchy;
			if (wasActive != isActive && gameObject.IsLive)
			{
				Engine.OnHierarchyActiveChanged(gameObject, isActive);
			}
		}

		static float Divide(float a_value, float a_by)
		{
			return a_by == 0 ? a_value : a_value / a_by;
		}

		public Transform GetChild(int a_index)
		{
			return m_children[a_index];
		}

		public int GetSiblingIndex()
		{
			return m_parent == null ? Engine.RootIndex(this) : m_parent.m_children.IndexOf(this);
		}

		/// <summary>
		/// A root transform keeps its place here, whereas Unity also reorders root objects within
		/// their scene.
		/// </summary>
		public void SetSiblingIndex(int a_index)
		{
			if (m_parent == null)
			{
				return;
			}
			m_parent.m_children.Remove(this);
			m_parent.m_children.Insert(Mathf.Clamp(a_index, 0, m_parent.m_children.Count), this);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			if (m_parent != null)
			{
				SetSiblingIndex(m_parent.m_children.Count);
			}
		}

		public void DetachChildren()
		{
			foreach (Transform child in m_children.ToArray())
			{
				child.SetParent(null, true);
			}
		}

		/// <summary>Finds a child by name, or a descendant by a path of names split by '/'.</summary>
		public Transform Find(string a_name)
		{
			Transform current = this;
			foreach (string part in a_name.Split('/'))
			{
				if (part.Length == 0)
				{
					continue;
				}
				Transform next = null;
				foreach (Transform child in current.m_children)
				{
					if (child.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				current = next;
			}
			return current;
		}

		public Transform FindChild(string a_name)
		{
			return Find(a_name);
		}

		public IEnumerator GetEnumerator()
		{
			return m_children.ToArray().GetEnumerator();
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta = new Vector2(100, 100);

		internal override void CopyFrom(Transform a_other)
		{
			base.CopyFrom(a_other);
			RectTransform rect = a_other as RectTransform;
			if (rect != null)
			{
				anchorMin = rect.anchorMin;
				anchorMax = rect.anchorMax;
				pivot = rect.pivot;
				sizeDelta = rect.sizeDelta;
			}
		}

		/// <summary>
		/// Simply the local x and y here; in Unity it is measured from the anchors' reference
		/// point, so the two agree only when that point coincides with the parent's local origin.
		/// </summary>
		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Vector3 anchoredPosition3D
		{
			get { return localPosition; }
			set { localPosition = value; }
		}

		/// <summary>The size of the parent's rect, or of the screen at the top.</summary>
		Vector2 ParentSize
		{
			get
			{
				RectTransform parentRect = parent as RectTransform;
				return parentRect != null ? parentRect.rect.size : new Vector2(Screen.width, Screen.height);
			}
		}

		public Rect rect
		{
			get
			{
				Vector2 parentSize = ParentSize;
				float width = sizeDelta.x + parentSize.x * (anchorMax.x - anchorMin.x);
				float height = sizeDelta.y + parentSize.y * (anchorMax.y - anchorMin.y);
				return new Rect(-pivot.x * width, -pivot.y * height, width, height);
			}
		}

		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
			set
			{
				Vector2 offset = value - (anchoredPosition - Vector2.Scale(sizeDelta, pivot));
				sizeDelta -= offset;
				anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot);
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
			set
			{
				Vector2 offset = value - (anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot));
				sizeDelta += offset;
				anchoredPosition += Vector2.Scale(offset, pivot);
			}
		}

		/// <summary>Fills the four corners of the rect in world space, clockwise from the bottom left.</summary>
		public void GetWorldCorners(Vector3[] a_corners)
		{
			GetLocalCorners(a_corners);
			Matrix4x4 matrix = localToWorldMatrix;
			for (int i = 0; i < 4; ++i)
			{
				a_corners[i] = matrix.MultiplyPoint3x4(a_corners[i]);
			}
		}

		public void GetLocalCorners(Vector3[] a_corners)
		{
			Rect r = rect;
			a_corners[0] = new Vector3(r.xMin, r.yMin, 0);
			a_corners[1] = new Vector3(r.xMin, r.yMax, 0);
			a_corners[2] = new Vector3(r.xMax, r.yMax, 0);
			a_corners[3] = new Vector3(r.xMax, r.yMin, 0);
		}
	}
}
