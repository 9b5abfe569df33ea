using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using Platform;
using Platform.Logging;
using EncounterMap;
using EncounterMap.Objectives;
using EncounterMap.ObjectBehaviors;
using EncounterMap.Tiles;
using Logger = Platform.Logging.Logger;

namespace EncounterMap
{
    public class MapGenerator
    {
        private const int HEALTH_VIAL_TID = 1276888953;         //Health_Objective_Prefab's TID, which we assume to be a vial
        private const int MAP_EXIT_TID = 2107061504;

		private class ChunkEdges
		{
			public bool[] m_bEdgeCheck = new bool[4];
			public int[] m_nEdgeFlags = new int[4];
		}

		private enum ConnectionFlags
		{
			NONE  = 0,
			UP    = 1 << 0,	// 1
			RIGHT = 1 << 1,	// 2
			DOWN  = 1 << 2,	// 4
			LEFT  = 1 << 3	// 8
		}

		private static readonly Point[] sm_Connections =
		{
			new Point(0, -1),
			new Point(1, 0),
			new Point(0, 1),
			new Point(-1, 0)
		};

		private static int GetConnectionCount(LevelInfo a_Info, Dictionary<int, ConnectionFlags> a_Graph, Point a_Point)
		{
			int index = a_Point.x + a_Point.y * a_Info.width;
			int flags = (int) a_Graph[index];
			int c = 0;

			for(int i = 0;i < 4; ++i)
			{
				if((1 << i & flags) != 0)
				{
					++c;
				}
			}

			return c;
		}

		private static ChunkEdges GetChunkEdges(Point p, Dictionary<int, ChunkDescriptor> level, LevelInfo info)
		{
			//We'll look at all 4 sides, then return a block of all true edgeChecks, and edgeFlags with valid information.

			ChunkEdges edges = new ChunkEdges();
			int ndx = p.x + p.y * info.width;

			if(p.x > 0) // Left edge
			{
				int a_loc = ndx - 1;
				if(level.ContainsKey(a_loc))
				{
					edges.m_bEdgeCheck[3] = true;
					edges.m_nEdgeFlags[3] = level[a_loc].edgeMasks[1];
				}
			}
			else	//If chunk is on a height edge
			{
				edges.m_bEdgeCheck[3] = true;
				edges.m_nEdgeFlags[3] = 0;
			}

			if(p.x < info.width - 1) // Right edge
			{
				int a_loc = ndx + 1;
				if(level.ContainsKey(a_loc))
				{
					edges.m_bEdgeCheck[1] = true;
					edges.m_nEdgeFlags[1] = level[a_loc].edgeMasks[3];
				}
			}
			else 
			{
				edges.m_bEdgeCheck[1] = true;
				edges.m_nEdgeFlags[1] = 0;
			}

			if(p.y > 0) // Top edge
			{
				int a_loc = ndx - info.width;
				if(level.ContainsKey(a_loc))
				{
					edges.m_bEdgeCheck[0] = true;
					edges.m_nEdgeFlags[0] = level[a_loc].edgeMasks[2];
				}
			}
			
			else 
			{
				edges.m_bEdgeCheck[0] = true;
				edges.m_nEdgeFlags[0] = 0;
			}

			if(p.y < info.height - 1) // Bottom edge
			{
				int a_loc = ndx + info.width;
				if(level.ContainsKey(a_loc))
				{
					edges.m_bEdgeCheck[2] = true;
					edges.m_nEdgeFlags[2] = level[a_loc].edgeMasks[0];
				}
			}
			else 
			{
				edges.m_bEdgeCheck[2] = true;
				edges.m_nEdgeFlags[2] = 0;
			}

			return edges;
		}

		private bool IsChunkValid(int[] a_ChunkEdgeMasks, ChunkEdges a_Edges, ConnectionFlags a_eConnectionFlags, bool a_bLinear, bool a_log = false)
		{
			for(int i = 0; i < 4; ++i)
			{
				//Does the candidate chunk match the edges?
				if(a_Edges.m_bEdgeCheck[i] && a_ChunkEdgeMasks[i] != a_Edges.m_nEdgeFlags[i])
				{
					if(a_log)
					{
						Logger.LogWarning("MapGen", "Failed Check:    Chunk '" + "unknown"+ "' failed edge check on edge " + i + ". ChunkMask " + a_ChunkEdgeMasks[i] + ", Requested Edge Mask: " + a_Edges.m_nEdgeFlags[i]);
					}

					return false;
				}

				bool Connection = ((1 << i & (int)a_eConnectionFlags)) != 0;
				bool chunkHasEdge = a_ChunkEdgeMasks[i] != 0;

				//If level is linear, then explicitly check that the chunks connect.
				if(a_bLinear)
				{
					//If there is a connection but the chunk doesn't connect then return false and vice versa
					if(Connection != chunkHasEdge)
					{						
						if(a_log)
						{
							Logger.LogWarning("MapGen", "Failed Check:    Chunk '" + "unknown"+ "' failed edge check on edge " + i + ". ChunkMask " + a_ChunkEdgeMasks[i] + ", Requested Edge Mask: " + a_Edges.m_nEdgeFlags[i] + " failed on required connection. Edge Has Connection: " + chunkHasEdge +" Required COnnection: " + Connection);
						}

						return false;
					}
				}
				else
				{
					//If there is a connection and the chunk doesn't connect, then return false.
					if(Connection && !chunkHasEdge)
					{							
						if(a_log)
						{
							Logger.LogWarning("MapGen", "Failed Check:    Chunk '" + "unknown"+ "' failed edge check on edge " + i + ". ChunkMask " + a_ChunkEdgeMasks[i] + ", Requested Edge Mask: " + a_Edges.m_nEdgeFlags[i] + " failed on required connection. Edge Has Connection: " + chunkHasEdge +" Required COnnection: " + Connection);
						}

						return false;
					}

				}										
			}

			if(a_log)
			{
				Logger.LogWarning("MapGen", "Passed Check:    Chunk '" + "unknown"+ "'");
			}

			return true;
		}

		private static void ConnectChunks(LevelInfo a_Info, Dictionary<int, ConnectionFlags> a_Graph, Point a_Source, Point a_Dest)
		{
			var delta = a_Dest - a_Source;

			for(int i = 0; i < 4; ++i)
			{
				if(delta == sm_Connections[i])
				{
					int ndx = a_Source.x + a_Source.y * a_Info.width;
					if(!a_Graph.ContainsKey(ndx))
					{
						a_Graph[ndx] = ConnectionFlags.NONE;
					}

					a_Graph[ndx] = (ConnectionFlags) (a_Graph[ndx] | (ConnectionFlags) (1 << i));

					ndx = a_Dest.x + a_Dest.y * a_Info.width;
					if(!a_Graph.ContainsKey(ndx))
					{
						a_Graph[ndx] = ConnectionFlags.NONE;
					}

					a_Graph[ndx] = (ConnectionFlags) (a_Graph[ndx] | (ConnectionFlags) (1 << ((i + 2) % 4)));

					return;
				}
			}

			throw new System.Exception(string.Format("Failed to connect chunks {0} to {1}", a_Source.ToString(), a_Dest.ToString()));
		}

		public void GenerateLevel(Map a_parentMap, LevelInfo a_levelInfo, int a_levelIndex, List<ChunkDescriptor> a_chunkList, TileSetProvider a_tileSetProvider)
		{
			a_levelInfo.ParentMap = a_parentMap;

			if (a_chunkList.Count <= 0)
			{
				Logger.LogError("MapGen", "Map " + a_parentMap.name + ", levelinfo: " + a_levelIndex + " requires chunks to be built! is there a chunklist assigned to this map/level?");
				return;
			}

			RectTransform RootTransform = a_levelInfo.RootGameObject.GetComponent<RectTransform>();
			if (RootTransform == null)
			{
				RootTransform = a_levelInfo.RootGameObject.AddComponent<RectTransform>();
			}
			//We know that the LevelInfo has a tile set provider at this point.
			if (a_levelInfo.RootGameObject.GetComponent<TileSetProvider>() == null)
			{
				Logger.LogError("MapGen", "Map " + a_parentMap.name + ", levelinfo: " + a_levelIndex + " requires a tileset provider before generating tiles");
			}

			ChunkDescriptor sampleChunkDescriptor = a_chunkList[0];      		// Hm... this assumes that all chunks are the same size...

			//Setup GridLayoutGroup
			GridLayoutGroup grid = a_levelInfo.RootGameObject.AddComponent<GridLayoutGroup>();
			grid.spacing = Vector2.zero;
			grid.startCorner = GridLayoutGroup.Corner.UpperLeft;
			grid.startAxis = GridLayoutGroup.Axis.Horizontal;
			grid.childAlignment = TextAnchor.MiddleCenter;
			grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
			grid.constraintCount = a_levelInfo.width;

			//Level
			Dictionary<int, ChunkDescriptor> level = new Dictionary<int, ChunkDescriptor>();
			List<Point> exits = new List<Point>();

			//Find starting point
			Point start = Point.invalid;

			// Verfiy that there's an entry chunk list
			if (a_levelInfo.EntryChunkPoints == null)
			{
				a_levelInfo.EntryChunkPoints = new List<Point>();
			}

			//If we're not at the start
			if (a_levelIndex > 0)
			{
				LevelInfo lastLevel = a_parentMap.GetLevelInfo(a_levelIndex - 1);
				if (lastLevel == null)
				{
					throw new Exception("Failed to locate previous level for " + a_parentMap.name + " on level " + a_levelIndex);
				}

				if (lastLevel.ExitChunkPoints.Count > 0)
				{
					foreach (Point exitChunkPoint in lastLevel.ExitChunkPoints)
					{
						//Trim to bounds
						if (lastLevel.ExitChunkPoints.Count == 1)
						{
							start.x = Mathf.Clamp(exitChunkPoint.x, 0, a_levelInfo.width - 1);
							start.y = Mathf.Clamp(exitChunkPoint.y, 0, a_levelInfo.height - 1);
						}
						else
						{
							start = new Point(a_parentMap.MapGeneratorRNG.Next(a_levelInfo.width), a_parentMap.MapGeneratorRNG.Next(a_levelInfo.height));
						}

						a_levelInfo.EntryChunkPoints.Add(start);
					}
				}
			}
			else
			{
				//Choose a random starting point
				start = new Point(
					a_parentMap.MapGeneratorRNG.Next(a_levelInfo.width),
					a_parentMap.MapGeneratorRNG.Next(a_levelInfo.height)
				);

				a_levelInfo.EntryChunkPoints.Add(start);
			}

			// prevent forcedchunklayouts bypassing level selection diversity
			if (a_levelInfo.ForcedChunkLayout == null)
			{
				Logger.LogStatus("MapGenerator", "...Creating connection graph and level");

				//The total number of cells in the level grid.
				int totalLevelCells = a_levelInfo.width * a_levelInfo.height;

				//Record keeping for if a location has been explored or not.
				bool[] visited = new bool[totalLevelCells];

				//Mark the starting point as visited, with no connections yet.
				visited[start.x + (start.y * a_levelInfo.width)] = true;
				Dictionary<int, ConnectionFlags> graph = new Dictionary<int, ConnectionFlags>();
				graph[start.x + (start.y * a_levelInfo.width)] = ConnectionFlags.NONE;

				//The path taken so far through the exploration.
				Stack<Point> path = new Stack<Point>();

				//List container over the cardinal connections that may go from one cell to another.
				List<Point> existingConnections = new List<Point>();

				bool done = false;
				while (!done)
				{
					//Clear existing connections.
					existingConnections.Clear();

					//For each cardinal directions...
					//Make sure that the neighbouring cell is in range, and that we have not visited it yet.
					for (int i = 0; i < 4; ++i)
					{
						Point candidate = start + MapGenerator.sm_Connections[i];

						if ((candidate.y >= 0) && (candidate.y < a_levelInfo.height) &&
							(candidate.x >= 0) && (candidate.x < a_levelInfo.width) &&
							(!visited[candidate.x + (candidate.y * a_levelInfo.width)]))
						{
							existingConnections.Add(candidate);
						}
					}

					if (existingConnections.Count == 0 && !exits.Contains(start) && GetConnectionCount(a_levelInfo, graph, start) == 1)
					{
						exits.Add(start);
					}

					//If there are any neighbouring cells that is viable to move to, mark them as having been visited.
					if (existingConnections.Count > 0)
					{
						//Generate a random neighbour.
						Point next = existingConnections[a_parentMap.MapGeneratorRNG.Next(existingConnections.Count)];

						//Connect ourselves to this cell.
						ConnectChunks(a_levelInfo, graph, start, next);

						//Mark us as visited and move to the new cell.
						path.Push(start);
						start = next;
						visited[start.x + (start.y * a_levelInfo.width)] = true;
					}
					else if (path.Count > 0)        //Otherwise keep backtracking.
					{
						//Backtrack to our previous cell.
						start = path.Pop();
					}
					else
					{
						//Collect any unexplored cells.
						for (int i = 0; i < totalLevelCells; ++i)
						{
							if (!visited[i])
							{
								existingConnections.Add(new Point(i % a_levelInfo.width, (int)Mathf.Floor((float)i / (float)a_levelInfo.width)));
							}
						}

						//Are there any unexplored cells left?
						if (existingConnections.Count > 0)
						{
							//Mark the cell as visited.
							start = existingConnections[a_parentMap.MapGeneratorRNG.Next(existingConnections.Count)];
							visited[start.x + (start.y * a_levelInfo.width)] = true;
						}
						else
						{
							//Finished! Everything got explored.
							done = true;
						}
					}
				}

				List<Point> chunkList = GetChunkList(a_levelInfo);
				ShuffleList(a_parentMap.MapGeneratorRNG, chunkList);

				//Add required chunks first... first come, first select
				if (a_levelInfo.requiredChunks != null && a_levelInfo.requiredChunks.m_chunkDescriptors != null)
				{
					foreach (ChunkDescriptor requiredChunksInfo in a_levelInfo.requiredChunks.m_chunkDescriptors)
					{
						// Ignore null required chunk box elements
						if (requiredChunksInfo == null)
						{
							continue;
						}

						bool chunkAdded = false;

						for (int i = 0; i < chunkList.Count && !chunkAdded; ++i)
						{
							//Take current chunk
							start = chunkList[i];

							int ndx = start.x + (start.y * a_levelInfo.width);

							//Check edges
							ChunkEdges edges = GetChunkEdges(start, level, a_levelInfo);

							if (IsChunkValid(requiredChunksInfo.m_EdgeMasks, edges, graph[ndx], a_levelInfo.linear))
							{
								//Success! Add chunk
								level[ndx] = requiredChunksInfo;
								chunkAdded = true;
							}
						}

						if (!chunkAdded)
						{
							Logger.LogError("MapGenerator", string.Format("Failed to add required chunk {0} into map {1}.", requiredChunksInfo.m_linkedPrefabName, a_parentMap.name));
						}
					}
				}

				for (int i = 0; i < chunkList.Count; ++i)
				{
					start = chunkList[i];
					int ndx = start.x + (start.y * a_levelInfo.width);

					if (level.ContainsKey(ndx))
					{
						continue;
					}

					//Check all edges
					ChunkEdges edges = GetChunkEdges(start, level, a_levelInfo);

					//Add all valid chunks
					List<ChunkDescriptor> choices = new List<ChunkDescriptor>();

					//Go through all possible chunks...
					foreach (ChunkDescriptor chunk in a_chunkList)
					{
						// Ignore null chunks
						if (chunk == null)
						{
							continue;
						}

						if (IsChunkValid(chunk.m_EdgeMasks, edges, graph[ndx], a_levelInfo.linear))
						{
							choices.Add(chunk);
						}
					}

					//No chunks to match with
					if (choices.Count == 0)
					{						
						throw new System.Exception(string.Format("No chunk candidates found for TOP = {0}, RIGHT = {1}, BOTTOM = {2}, LEFT = {3}, CF = {4}[{5}]", edges.m_bEdgeCheck[0] ? edges.m_nEdgeFlags[0].ToString() : "-", edges.m_bEdgeCheck[1] ? edges.m_nEdgeFlags[1].ToString() : "-", edges.m_bEdgeCheck[2] ? edges.m_nEdgeFlags[2].ToString() : "-", edges.m_bEdgeCheck[3] ? edges.m_nEdgeFlags[3].ToString() : "-", graph[ndx].ToString(), ((int)graph[ndx]).ToString()));
					}

					if (choices.Count > 0)
					{
						level[ndx] = choices[a_parentMap.MapGeneratorRNG.Next(0, choices.Count)];
					}
				}
			}

			// if we've got a forced level instead, just set the chunk descriptors soley from that
			if (a_levelInfo.ForcedChunkLayout != null)
			{
				Logger.LogStatus("MapGenerator", "...Using a forced chunk layout!");

				int i = 0;

				for (int y = 0; y < a_levelInfo.height; ++y)
				{
					for (int x = 0; x < a_levelInfo.width; ++x)
					{
						int ndx = x + (y * a_levelInfo.width);

						if (i >= a_levelInfo.ForcedChunkLayout.chunks.Length)
						{
							Logger.LogError("MapGen", "Failed to pack level with forced chunk layout: required chunks " + (x * y) + ", forced layout contains: " + a_levelInfo.ForcedChunkLayout.chunks.Length);
						}
						else
						{
							level.Add(ndx, a_levelInfo.ForcedChunkLayout.m_chunkDescriptors[i]);
						}

						i++;
					}
				}
			}

			Chunk sampleChunk = null;

			//Go through all chunks and instantiate them
			for (int y = 0; y < a_levelInfo.height; ++y)
			{
				for (int x = 0; x < a_levelInfo.width; ++x)
				{
					int ndx = x + (y * a_levelInfo.width);
					GameObject chunk = null;

					if(!level.ContainsKey(ndx))
					{						
						throw new System.Exception(string.Format("Chunk missing for index {0} in map {1}.", ndx, a_parentMap.name));
					}

					chunk = GameObject.Instantiate(level[ndx].GetChunkGameObject()) as GameObject;
					chunk.transform.SetParent(a_levelInfo.RootGameObject.transform, false);

					Chunk chunkComponent = chunk.GetComponent<Chunk>();
					sampleChunk = chunkComponent;

					if(chunkComponent == null)
					{						
						throw new System.Exception(string.Format("Chunk component is missing from Chunk {0} in map {1}.", chunk.name, a_parentMap.name));
					}

					chunkComponent.m_TileSetProvider = a_tileSetProvider;

					a_levelInfo.Chunks.Add(chunkComponent);

					// This generates the chunk tiles
					chunkComponent.UpdateChunkTiles();

					chunkComponent.name += " cp:" + x + "," + y;

					//Adjust the map points of the tiles
					for (int ay = 0; ay < chunkComponent.TileCount; ++ay)
					{
						for (int ax = 0; ax < chunkComponent.TileCount; ++ax)
						{
							int lndx = ax + (ay * chunkComponent.TileCount);
							Tile tile = chunkComponent.Tiles[lndx];

							// Save the map coordinates themselves for ease of access when doing other things.
							tile.MapPoint = new Point(ax + (x * chunkComponent.TileCount), ay + (y * chunkComponent.TileCount));
						}
					}
				}
			}

			//Finalize upgrade list
			//The point of this is to "upgrade" our exits if they are on a single branch.
			//Also moves starting positions if they are on terminal chunks.
			for (int i = 0; i < a_levelInfo.EntryChunkPoints.Count; ++i)
			{
				Point entryPoint = a_levelInfo.EntryChunkPoints[i];

				for (int j = 0; j < exits.Count; ++j)
				{
					if (entryPoint == exits[j])
					{
						exits.RemoveAt(j);
						--j;
					}
				}
			}

			//Pad dead-end chunks until number of exits matches or we have checked twenty times.
			int dud = 0;
			while (a_levelInfo.NumberOfExits > exits.Count)
			{
				int rndxpad = a_parentMap.MapGeneratorRNG.Next(a_levelInfo.Chunks.Count);
				Chunk rchunkpad = a_levelInfo.Chunks[rndxpad];
				Tile tpad = rchunkpad.Tiles[0];
				Point rpad = a_levelInfo.GetChunkPointFromMapPoint(tpad.MapPoint);

				if (!exits.Contains(rpad) || dud > 20)
				{
					exits.Add(rpad);
				}
				else
				{
					dud++;
				}
			}

			//Now that we have the full list of possible terminal chunks...
			//Loop the required number of exits times to generate N exits
			while ((a_levelInfo.ExitChunkPoints.Count < a_levelInfo.NumberOfExits) && (exits.Count > 0))
			{
				//Pick a random exit point as a terminal chunk
				int r = a_parentMap.MapGeneratorRNG.Next(0, exits.Count);

				//Add off-grid point as exit
				a_levelInfo.ExitChunkPoints.Add(exits[r]);

				//Remove from our list of possibilities
				exits.RemoveAt(r);
			}

			//nudge map up 2 tiles in each direction because grid layout group is top-right justified at the moment
			RootTransform.sizeDelta = new Vector2((float)(a_levelInfo.width + 2) * sampleChunk.ChunkSizePixels, (float)(a_levelInfo.height + 2) * sampleChunk.ChunkSizePixels);

			// help the gridlayoutgroup out
			grid.cellSize = new Vector2(sampleChunk.ChunkSizePixels, sampleChunk.ChunkSizePixels);

			a_levelInfo.LevelSizeInTiles = new Vector2(a_levelInfo.width * sampleChunk.TileCount, a_levelInfo.height * sampleChunk.TileCount);

			a_levelInfo.OnFinishedCreate();
		}

		private ObjectBehavior SpawnObjectAtRandomTile(Map a_parentMap, LevelInfo a_levelInfo, GameObject a_ObjectPrefab, GenericSpawnData a_objInfo, string a_spawnID, Chunk a_InChunk, LevelInfo.SpawnPointFilter a_spawnPointFilter)
		{
			// RFE-3829: choose a spawn that matches spawnID
			Tile randomTile = null;
			a_levelInfo.FindRandomSpawnPointForObject(ref randomTile, a_parentMap, a_spawnID, a_InChunk, a_ObjectPrefab, a_spawnPointFilter);

			if (randomTile != null)
			{
				return a_parentMap.SpawnObject(a_levelInfo, randomTile, a_ObjectPrefab, a_objInfo, true);
			}

			return null;
		}

		public void SpawnObjects(Map a_parentMap, LevelInfo a_levelInfo)
		{
			//Add entry potrals in place. Each entry point is used by exits to take you back to where you came from.
			//We don't spawn them on the first level to avoid confusing players.
			if (a_levelInfo.LevelNumber != 0 || a_parentMap.SpawnEntryOnFirstLevel)
			{
				// Spawn entry objects
				if (a_levelInfo.ForcedEntryID == string.Empty)
				{
					for (int i = 0; i < a_levelInfo.EntryChunkPoints.Count; ++i)
					{
						Point randomTile = a_levelInfo.EntryChunkPoints[i];
						Chunk chunk = a_levelInfo.GetChunk(randomTile);

						ObjectBehavior spawnedEntry = SpawnObjectAtRandomTile(a_parentMap, a_levelInfo, a_parentMap.EntryObject, null, a_parentMap.EntryExitSpawnID, chunk, a_parentMap.PortalFilter);
						if (spawnedEntry != null)
						{
							Entry entryObject = spawnedEntry.GetComponent<Entry>();
							entryObject.ID = i;
						}
					}
				}
				else
				{
					SpawnObjectAtRandomTile(a_parentMap, a_levelInfo, a_parentMap.EntryObject, null, a_levelInfo.ForcedEntryID, null, a_parentMap.PortalFilter);
				}
			}

			//Check to see if the current objective goes to the exit and if so don't let the exit spawn
			bool ExitObjective = false;
			if (a_parentMap.CurrentLevel == a_parentMap.levelInfo.Length - 1)
			{
				ExitObjective = ObjectiveRemovesExit(a_parentMap);
			}

			//Add exit portals.
			//Spawn exits by default, but spawn a dragon map exit if we're on the dragon map
			if (!ExitObjective)
			{
				GameObject exitObject = a_parentMap.ExitObject;
				if (a_levelInfo.IsLastLevel)
				{
					if(null != a_parentMap.MapExitObject)
					{
						exitObject= a_parentMap.MapExitObject;
					}else
					{
						exitObject= AssetCacher.Instance().CacheAsset(MAP_EXIT_TID, 1, AssetCacher.FlushMethod.Remove);
					}
					if(exitObject== null){
						exitObject= a_parentMap.ExitObject;
					}
				}

				//Spawn at start points
				if (a_levelInfo.ForcedExitID == string.Empty)
				{
					if (a_levelInfo.ExitChunkPoints.Count > 0)
					{
						//Must duplicate the list or things go bad.
						List<Chunk> chunks = new List<Chunk>();

						foreach (Point exitChunkPoint in a_levelInfo.ExitChunkPoints)
						{
							chunks.Add(a_levelInfo.GetChunk(exitChunkPoint));
						}

						//Record only up to number of exits
						for (int i = 0; (i < a_levelInfo.NumberOfExits) && (chunks.Count > 0); ++i)
						{
							int ndx = a_parentMap.MapGeneratorRNG.Next(chunks.Count);
							Chunk chunk = chunks[ndx];
							chunks.RemoveAt(ndx);

							ObjectBehavior spawnedExit = SpawnObjectAtRandomTile(a_parentMap, a_levelInfo, exitObject, a_parentMap.ExitSpawnData, a_parentMap.EntryExitSpawnID, chunk, a_parentMap.PortalFilter);
							if (spawnedExit != null)
							{
								//Assign the ID so that it's used by the corresponding entry.
								Exit exitComponent = spawnedExit.GetComponent<Exit>();
								exitComponent.ID = i;
							}
						}
					}
					else
					{
						SpawnObjectAtRandomTile(a_parentMap, a_levelInfo, exitObject, a_parentMap.ExitSpawnData, a_parentMap.EntryExitSpawnID, null, a_parentMap.PortalFilter);
					}
				}
				else
				{
					SpawnObjectAtRandomTile(a_parentMap, a_levelInfo, exitObject, a_parentMap.ExitSpawnData, a_levelInfo.ForcedExitID, null, a_parentMap.PortalFilter);
				}
			}

			int totalWeight = 0;

			if (a_parentMap.Objective is TargetObjective)
			{
				TargetObjective obj = a_parentMap.Objective as TargetObjective;
				totalWeight = obj.EncounterTID;
			}

			foreach (ObjectInfo objInfo in a_levelInfo.objects)
			{
				int count = objInfo.minCount + a_parentMap.MapGeneratorRNG.Next(objInfo.randomCount + 1);

				for (int i = 0; i < count; ++i)
				{
					List<GameObject> inGameObjectParameterList = objInfo.GetGameObjectParameterListAsGameObjects();

					if (objInfo.SpawnData == null && inGameObjectParameterList != null && inGameObjectParameterList.Count > 0)
					{
						objInfo.SpawnData = new GenericSpawnData();
					}

					if (objInfo.SpawnData != null)
					{
						objInfo.SpawnData.InitFromObjectInfo(objInfo);
					}

					LevelInfo.SpawnPointFilter spawnFilter = a_parentMap.DisallowEntryFilter;

					// Some objects may inherit from LootObject and not share the same spawn data,
					// so both the spawn data and the prefab components are checked.
					if (objInfo.SpawnData is LootObject.LootObjectSpawnData ||
						objInfo.SpawnData  is LootObjectList.LootObjectListSpawnData)
					{
						spawnFilter = a_parentMap.AllowAllFilter;
					}

					GameObject pSpawnObj = objInfo.GetObjectCache();

					if (pSpawnObj != null)
					{
						if ((pSpawnObj.GetComponent<LootObject>() != null) || (pSpawnObj.GetComponent<LootObjectList>() != null) || (pSpawnObj.GetComponent<KeyObject>() != null))
						{
							spawnFilter = a_parentMap.AllowAllFilter;
						}
					}


					//Store any chunk ordinals that are key, handled separately in calls below
					Chunk overrideChunk = null;

					if (inGameObjectParameterList != null)
					{
						foreach (GameObject param in inGameObjectParameterList)
						{
							TemplateID templateID = param.GetComponent<TemplateID>();

							if (templateID != null && (int)templateID == totalWeight && a_levelInfo.ExitChunkPoints.Count > 0)
							{
								int randndx = a_parentMap.MapGeneratorRNG.Next(0, a_levelInfo.ExitChunkPoints.Count);
								overrideChunk = a_levelInfo.GetChunk(a_levelInfo.ExitChunkPoints[randndx]);
							}
						}
					}

					int randB = a_parentMap.MapGeneratorRNG.Next(1, 101);

					if (objInfo.m_spawnNothingChance > 0)
					{
						Logger.LogStatus("LootObjectList", "Rolled " + randB + "/100. Needed >" + objInfo.m_spawnNothingChance + " to spawn " + objInfo.spawnID);
					}

					if (randB > objInfo.m_spawnNothingChance)
					{
						if (a_levelInfo.ForcedChunkLayout == null)
						{
							SpawnObjectAtRandomTile(a_parentMap, a_levelInfo, pSpawnObj, objInfo.SpawnData, objInfo.spawnID, overrideChunk, spawnFilter);
						}
						else
						{
							SpawnObjectAtRandomTile(a_parentMap, a_levelInfo, pSpawnObj, objInfo.SpawnData, objInfo.spawnID, null, a_parentMap.AllowAllFilter);
						}
					}
				}
			}

			// HEALTH VIAL OBJECTIVE - spec draft at 03.08.2016
			// since there is random selection of objective,
			// we have atleast 1 level that does not have the HealthVialSpawnInfo spawn attempt
			List<LevelInfo> healthSpawnLevels = a_parentMap.HealthVialSpawnLevels;

			if (healthSpawnLevels.Count > 0)
			{
				//Read from Lootspawn db for Health_Objective_Prefab (tid:1276888953)
				ObjectInfo healthSpawnInfo = a_parentMap.HealthVialSpawnInfo;

				GameObject healthPrefab= healthSpawnInfo != null ? healthSpawnInfo.GetObjectCache() : null;

				if(healthPrefab == null)
				{
					healthPrefab = AssetCacher.Instance().CacheAsset(HEALTH_VIAL_TID, 1, AssetCacher.FlushMethod.Remove);
				}

				if (healthSpawnInfo != null && healthPrefab != null)
				{
					for (int i = 0; i < healthSpawnLevels.Count; ++i)
					{
						//We MUST identify the healthSpawn level before spawning the healthVial
						if (healthSpawnLevels[i] == a_levelInfo)
						{
							SpawnObjectAtRandomTile(a_parentMap, a_levelInfo, healthPrefab, healthSpawnInfo.SpawnData, healthSpawnInfo.spawnID,
													null, a_parentMap.AllowAllFilter);
						}
					}
				}
			}
		}

		private void ShuffleList<T>(RNGDebugger a_rng, List<T> list)
		{
			int n = list.Count;

			while (n > 1)
			{
				--n;
				int ndx = a_rng.Next(n + 1);
				T value = list[ndx];
				list[ndx] = list[n];
				list[n] = value;
			}
		}

		private bool GetExit(LevelInfo a_level, out Point a_Point)
		{
			a_Point = Point.invalid;

			Exit exit = GameObjectTools.GetComponentInChildren<Exit>(a_level.RootGameObject);

			if (exit == null)
			{
				return false;
			}

			Position pos = exit.GetComponent<Position>();

			if (pos == null)
			{
				return false;
			}

			a_Point = pos.TileWorldPoint;

			return true;
		}
		private static List<Point> GetChunkList(LevelInfo a_info)
		{
			List<Point> list = new List<Point>();

			for(int y = 0; y < a_info.height; ++y)
			{
				for(int x = 0; x < a_info.width; ++x)
				{
					list.Add(new Point(x,y));
				}
			}

			return list;
		}

        /** Check if Objective marks exit as useless to display, in this case do not spawn Exit on map */
        private bool ObjectiveRemovesExit(Map a_parentMap)
        {
            if (a_parentMap.Objective is EscapeObjective)
            {
                return false;
            }
            else if (a_parentMap.Objective is ExploreObjective)
            {
                return false;
            }
            else if (a_parentMap.Objective is RescueObjective)
            {

                return false;
            }
            else if (a_parentMap.Objective is TargetObjective)
            {
                return true;
            }

            throw new Exception("Unknown Objective type");
        }
    }
}
