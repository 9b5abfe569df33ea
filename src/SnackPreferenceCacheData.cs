/*
 * Component that holds a reference to the snack preference asset.
 */
using UnityEngine;

public class SnackPreferenceCacheData : MonoBehaviour 
{
	public SnackPreferenceData m_snackData;
}
