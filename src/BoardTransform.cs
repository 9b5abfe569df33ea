using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Description: This will be the base class that helps shape the outcome of our boards! 
/// </summary>
[PropertyFlags(PropertyFlags.PF_SAVE)]
public abstract class BoardTransform
{
    /// <summary>
    /// Animation that plays when this tranform occurs, if a game object is attached to the end of this tranform it will play.
    /// </summary>
    public string m_sTransformAnim;

    /// <summary>
    /// Our tile transformation game objects to instantiate at the end of our effect.
    /// </summary>
    public List<GameObject> m_TransformTilePrefabs = new List<GameObject>();

    /// <summary>
    /// This function will return the list of tiles associated with this transformation.
    /// </summary>
    /// <param name="a_pBoard">The board we are using.</param>
    /// <param name="a_pTargetTile">The target tile that was clicked.</param>
    /// <returns></returns>
    public abstract List<TileBehavior> PickTiles(BoardBehavior a_pBoard, GameObject a_pTargetTile);

    /// <summary>
    /// Warms up the tile prefabs of this transformation.
    /// </summary>
    public virtual void CacheGameObjects()
    {
        //Okay so we are going to check out each transformation and cache all of the tiles.
        if (m_TransformTilePrefabs != null && m_TransformTilePrefabs.Count > 0)
        {
            //Lets go through each element.
            for (int iCurrent = 0; iCurrent < m_TransformTilePrefabs.Count; iCurrent++)
            {
                //Check if the current element is not null.
                if (m_TransformTilePrefabs[iCurrent] != null)
                {
                    //This is the current game object we are going to cache.
                    GameObject pCurrentTile = Object.Instantiate(m_TransformTilePrefabs[iCurrent]) as GameObject;

                    //Check if we did create a game object, destroy it, leaving it in cache.
                    if (pCurrentTile != null)
                    {
                        //Destroy this game object.
                        Object.DestroyImmediate(pCurrentTile);
                    }
                }
            }
        }
    }

}

/// <summary>
/// Thie class will allow us to serialiaze an object that is of type BoardTransform.
/// </summary>
[System.Serializable]
public class BoardTransformObject : SerializedObject<BoardTransform>
{
}
