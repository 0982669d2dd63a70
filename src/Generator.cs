using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// This is a static class that GenerateLayoutManager uses to layout and format new chunk layouts.
/// </summary>
public static class Generator {
    public static TileIDSet CurrentIDSet;
    public const int EmptyID = -1;

    public const int MAIN_LAYER = 0;
    public const int DRESSING_LAYER = 1;
    private const float dressingChance = 0.3f;
    private const float dressingAboveChance = 0.3f;

    #region Tile Testers
    /// <summary>
    /// Returns true if the spot at [_chunk, _c, _r] contains an "Empty" tile
    /// </summary>
    /// <param name="_chunk">Target chunk</param>
    /// <param name="_c">Column to check</param>
    /// <param name="_r">Row to check</param>
    /// <param name="_layer">The layer to check</param>
    private static bool IsSpotEmpty(tk2dTileMap _chunk, int _c, int _r, int _layer) {
        // Out-of-bounds spots count as not empty, so border checks never treat the area outside
        // the map as open space.
        if ( _c < 0 || _c >= _chunk.width || _r < 0 || _r >= _chunk.height ) {
            return false;
        }
        return _chunk.GetTile(_c, _r, _layer) == EmptyID;
    }

    /// <summary>
    /// Determines whether the spot at [_chunk, _c, _r] on the given layer contains the specified tile
    /// </summary>
    /// <param name="_chunk">Target chunk</param>
    /// <param name="_c">Column to check</param>
    /// <param name="_r">Row to check</param>
    /// <param name="_tileId">Tile identifier</param>
    /// <param name="_layer">Layer.</param>
    private static bool doesSpotContainTile(tk2dTileMap _chunk, int _c, int _r, int _tileId, int _layer) {
        // Out-of-bounds spots never match, so callers may probe neighbours such as col - 1 without
        // guarding against them first.
        if ( _c < 0 || _c >= _chunk.width || _r < 0 || _r >= _chunk.height ) {
            return false;
        }
        return _chunk.GetTile(_c, _r, _layer) == _tileId;
    }

    /// <summary>
    /// Determines whether the spot at [_chunk, _c, _r] on any layer contains the specified tile
    /// </summary>
    /// <param name="_chunk">Target chunk</param>
    /// <param name="_c">Column to check</param>
    /// <param name="_r">Row to check</param>
    /// <param name="_tileId">Tile identifier</param>
    private static bool doesSpotContainTile(tk2dTileMap _chunk, int _c, int _r, int _tileId) {
        for ( int i = 0; i < _chunk.Layers.Length; i++ ) {
            if ( doesSpotContainTile(_chunk, _c, _r, _tileId, i) ) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Determines whether the spot at [_chunk, _c, _r] on the given layer contains one of the specified Ids
    /// </summary>
    /// <param name="_chunk">Target chunk</param>
    /// <param name="_c">Column to check</param>
    /// <param name="_r">Row to check</param>
    /// <param name="_tileIds">Array of identifiers</param>
    /// <param name="_layerId">The layer to check</param>
    private static bool doesSpotContainTile(tk2dTileMap _chunk, int _c, int _r, int[] _tileIds, int _layerId) {
        foreach ( int i in _tileIds ) {
            if ( doesSpotContainTile(_chunk, _c, _r, i, _layerId) ) {
                return true;
            }
        }
        return false;
    }
    #endregion
    #region Add transition
    /// <summary>
    /// Mirrors horizontally the secret room transporters placed on the right half of the map
    /// </summary>
    /// <param name="tileMap">Target tile map</param>
    public static void FlipSecretRoomTransporter( tk2dTileMap tileMap ) {
        foreach ( BSecretRoomTransporter transporter in tileMap.renderData.GetComponentsInChildren<BSecretRoomTransporter>() ) {
            Transform parent = transporter.transform.parent;
            // Only transporters past the horizontal middle are mirrored, so they face back into
            // the map.
            if ( parent.position.x > tileMap.width / 2 ) {
                Vector3 scale = parent.localScale;
                scale.x *= -1f;
                parent.localScale = scale;
            }
        }
    }

    /// <summary>
    /// Adds the secret transition to the chunk
    /// </summary>
    /// <param name="_chunk">Target chunk</param>
    /// <param name="_startRow">Starting row (inclusive)</param>
    /// <param name="_endRow">Ending row (inclusive)</param>
    public static void AddSecretTransition( tk2dTileMap _chunk, int _startRow, int _endRow ) {
        // The weighted roll may give zero, and then no transition is added. Returning here also
        // keeps the division below from dividing by zero.
        int nSecretTransitions = Utilities.GetWeightedRandomItem ( DesignValues.LevelGenerator.SecretRoomWeight );
        if ( nSecretTransitions <= 0 ) {
            return;
        }

        // The top 20 rows are left out of the search range. With rows 0 to 100 and 2 transitions,
        // the spacing is (80 - 0) / 2 = 40.
        _endRow -= 20;
        int rowSpace = (_endRow - _startRow) / nSecretTransitions;
        int currentRow = _startRow + 1;
        for ( int i = 0; i < nSecretTransitions; i++ ) {
            bool isLeftSide = Utilities.FiftyFifty;
            // The transporter sits on the edge column, and the floor check looks one column
            // inward.
            int columnIndex = isLeftSide ? 0 : _chunk.width - 1;
            int directionMultiplier = isLeftSide ? 1 : -1;
            RandomRangedValue currRange = new RandomRangedValue(currentRow, currentRow + rowSpace);
            int rowId = currRange.intValue;
            // Searches 4 rows either side of the random row for a flat floor. The first one found
            // wins, and if none is found this slot adds nothing.
            for ( int j = rowId - 4; j < rowId + 4; j++ ) {
                int floorCheck = _chunk.GetTile(columnIndex + directionMultiplier, j, MAIN_LAYER);
                if ( CurrentIDSet.FlatFloorIDs.Contains(floorCheck) ) {
                    _chunk.SetTile(columnIndex, j + 1, MAIN_LAYER, CurrentIDSet.SecretRoomTransporterID);
                    // The tile above the transporter is cleared so there is room to stand.
                    _chunk.SetTile(columnIndex, j + 2, MAIN_LAYER, EmptyID);
                    break;
                }
            }
            currentRow += rowSpace;
        }
    }
    #endregion
    #region Add Dressing
    /// <summary>
    /// Adds the dressing to chunk.
    /// </summary>
    /// <param name="_chunk">Target chunk</param>
    /// <param name="_minHeight">Minimum row</param>
    /// <param name="_maxHeight">Maximum row</param>
    public static void AddDressingToChunk( tk2dTileMap _chunk, int _minHeight, int _maxHeight ) {
        for ( int row = _minHeight; row <= _maxHeight; row++ ) {
            // Edge columns are skipped so the left and right neighbour checks stay inside the map.
            for ( int col = 1; col < _chunk.width - 1; col++ ) {
                float chanceForDressing = Random.value;
                bool centerSolid = doesSpotContainTile(_chunk, col, row, CurrentIDSet.FloorIDs, MAIN_LAYER);
                bool leftSolid = doesSpotContainTile(_chunk, col - 1, row, CurrentIDSet.FloorIDs, MAIN_LAYER);
                bool rightSolid = doesSpotContainTile(_chunk, col + 1, row, CurrentIDSet.FloorIDs, MAIN_LAYER);

                // Dressings can go either above or below a row
                bool dressingAbove = Random.value <= dressingAboveChance;
                int rowOffset = dressingAbove ? 1 : -1;
                // Gets the correct array of ids based in direction
                int[] currentIdSet = dressingAbove ? CurrentIDSet.UpDressingIDs : CurrentIDSet.DownDressingIDs;
                // Test the spots above where the dressing will go
                bool centerCanApply = IsSpotEmpty(_chunk, col, row + rowOffset, DRESSING_LAYER);
                bool leftCanApply = IsSpotEmpty(_chunk, col - 1, row + rowOffset, DRESSING_LAYER);
                bool rightCanApply = IsSpotEmpty(_chunk, col + 1, row + rowOffset, DRESSING_LAYER);
                // This is where we apply and check certain conditions, including the chance-of-dressing, and the "gap" tests
                if ( centerSolid && leftSolid && rightSolid && centerCanApply && leftCanApply && rightCanApply && chanceForDressing <= dressingChance ) {
                    // Decide on random tile to use
                    int chosenId = currentIdSet.RandomElement();
                    // Do the actual tile set
                    _chunk.SetTile(col, row + rowOffset, DRESSING_LAYER, chosenId);
                    // Fiftyfifty chance to flip the dress on the x axis, and thus the physical direction as well
                    if ( Utilities.FiftyFifty ) {
                        _chunk.SetTileFlags(col, row + rowOffset, DRESSING_LAYER, tk2dTileFlags.FlipX);
                    }
                }
            }
        }
    }
    #endregion
    #region Spikes
    /// <summary>
    /// Removes the spikes from the inclusive row-set
    /// </summary>
    /// <param name="_chunk">Target chunk</param>
    /// <param name="_startRow">Starting row (inclusive)</param>
    /// <param name="_endRow">Ending row (inclusive)</param>
    public static void RemoveAllSpikes( tk2dTileMap _chunk, int _startRow, int _endRow ) {
        for ( int row = _startRow; row <= _endRow; row++ ) {
            for ( int col = 0; col < _chunk.width; col++ ) {
                if ( doesSpotContainTile(_chunk, col, row, CurrentIDSet.SpikeIDs, MAIN_LAYER) ) {
                    // Set the location of the spike to a random flat floor
                    _chunk.SetTile(col, row, MAIN_LAYER, CurrentIDSet.FlatFloorIDs.RandomElement());
                    if ( doesSpotContainTile(_chunk, col + 1, row, CurrentIDSet.SpikeCapID, MAIN_LAYER) ) {
                        _chunk.SetTile(col + 1, row, MAIN_LAYER, CurrentIDSet.FlatFloorIDs.RandomElement());
                    } else if ( doesSpotContainTile(_chunk, col - 1, row, CurrentIDSet.SpikeCapID, MAIN_LAYER) ) {
                        _chunk.SetTile(col - 1, row, MAIN_LAYER, CurrentIDSet.FlatFloorIDs.RandomElement());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Looks 5 rows below a gap. If every column under it is spike, there is nowhere to land, so
    /// the whole spike run is turned into floor.
    /// </summary>
    private static void clearSpikeIfNowhereToLand( tk2dTileMap _chunk, int _row, int _startCol, int _endCol ) {
        int nextRow = _row - 5;
        bool doClear = true;
        for ( int i = _startCol; i <= _endCol; i++ ) {
            bool containsSpike = doesSpotContainTile(_chunk, i, nextRow, CurrentIDSet.SpikeIDs, MAIN_LAYER);
            doClear &= containsSpike;
        }
        if ( doClear ) {
            // Go left
            int spikeCol = _startCol - 1;
            // Walks left until it leaves the spikes or reaches column 1, then also replaces the
            // tile where it stopped. That tile is either the run's end cap or column 0.
            for ( ; spikeCol >= 1 && doesSpotContainTile(_chunk, spikeCol, nextRow, CurrentIDSet.SpikeIDs, MAIN_LAYER); spikeCol-- ) {
                _chunk.SetTile(spikeCol, nextRow, MAIN_LAYER, CurrentIDSet.FlatFloorIDs.RandomElement());
            }
            _chunk.SetTile(spikeCol, nextRow, MAIN_LAYER, CurrentIDSet.FlatFloorIDs.RandomElement());
            // Go Right
            int spikeColB = _startCol;
            // Walks right, also from _startCol, stopping before the last column, then replaces the
            // tile where it stopped.
            for ( ; spikeColB < _chunk.width - 1 && doesSpotContainTile(_chunk, spikeColB, nextRow, CurrentIDSet.SpikeIDs, MAIN_LAYER); spikeColB++ ) {
                _chunk.SetTile(spikeColB, nextRow, MAIN_LAYER, CurrentIDSet.FlatFloorIDs.RandomElement());
            }
            _chunk.SetTile(spikeColB, nextRow, MAIN_LAYER, CurrentIDSet.FlatFloorIDs.RandomElement());
        }
    }

    /// <summary>
    /// Removes the spikes from the inclusive row-set if no player can make it to the spot(s), or a ground spot is not underneathe
    /// </summary>
    /// <param name="_chunk">Target chunk</param>
    /// <param name="_startRow">Starting row (inclusive)</param>
    /// <param name="_endRow">Ending row (inclusive)</param>
    public static void RemoveSpikesUnderGaps( tk2dTileMap _chunk, int _startRow, int _endRow ) {
        for ( int row = _startRow; row <= _endRow; row++ ) {
            int gapStart = -1;
            // Scans the inner columns for runs of empty tiles. A run closes at the first solid
            // tile or at column width - 2.
            for ( int col = 1; col < _chunk.width - 1; col++ ) {
                // See if a gap has been found, but hasn't been logged yet
                if ( gapStart == -1 && IsSpotEmpty(_chunk, col, row, MAIN_LAYER) ) {
                    gapStart = col;
                }
                // if the gap has been found, find out where it ends
                else if ( gapStart != -1 ) {
                    // if the spot is not empty (or reaching the closing edge) clear out signs of the block if needed
                    if ( !IsSpotEmpty(_chunk, col, row, MAIN_LAYER) || col == _chunk.width - 2 ) {
                        clearSpikeIfNowhereToLand(_chunk, row, gapStart, col - 1);
                        gapStart = -1;
                    }
                }
            }
        }
    }
    #endregion
    #region Addid to chunk
    /// <summary>
    /// Returns true if enemy can be placed at the node
    /// </summary>
    /// <param name="_chunk">Target chunk</param>
    /// <param name="_node">Node in the empty spot list to check</param>
    /// <param name="_enemyId">Enemy (as id) to set</param>
    public static bool IsSpotGoodForEnemy( tk2dTileMap _chunk, LinkedListNode<Vector2> _node, int _enemyId ) {
        // Karate pigeons and slime piles are limited to one per row instead of two.
        bool isPigeon = _enemyId == CurrentIDSet.EnemyIDMapping[EnemyType.KaratePigeon];
        bool isSlime = _enemyId == CurrentIDSet.EnemyIDMapping[EnemyType.SlimePile];
        int _col = (int)_node.Value.x;
        int _row = (int)_node.Value.y;
        // Make sure there's a floor beneath the enemy
        if ( !doesSpotContainTile(_chunk, _col - 1, _row - 1, CurrentIDSet.FloorIDs, MAIN_LAYER)
             || !doesSpotContainTile(_chunk, _col + 1, _row - 1, CurrentIDSet.FloorIDs, MAIN_LAYER) ) {
            return false;
        }
        // Make sure there's no walls above the enemy
        for ( int i = 1; i < 3; i++ ) {
            if ( !IsSpotEmpty(_chunk, _col, _row + i, MAIN_LAYER) ) {
                return false;
            }
        }
        // Make sure there's no turrets on the same row
        for ( int i = 1; i <= _chunk.width - 2; i++ ) {
            bool isTurret = doesSpotContainTile(_chunk, i, _row, CurrentIDSet.TurretID, MAIN_LAYER);
            if ( isTurret ) {
                return false;
            }
        }
        // Make sure there's no enemies already on the same row, or nearby
        int enemyCount = 0;
        int enemiesQueriedCount = 0;
        int maxEnemiesPerRow = isPigeon || isSlime ? 1 : 2; // slimes and pigeons can hide easily, so we can report otherwise
        int[] enemyMappings = CurrentIDSet.EnemyIDMapping.Values.ToArray();
        // Find out if less than the max amount of enemies are on the same row
        for ( int i = 1; i <= _chunk.width - 2; i++ ) {
            if ( doesSpotContainTile(_chunk, i, _row, _enemyId, MAIN_LAYER) ) {
                enemyCount++;
                enemiesQueriedCount++;
            } else if ( doesSpotContainTile(_chunk, i, _row, enemyMappings, MAIN_LAYER) ) {
                enemiesQueriedCount++;
            }
            // Quit early if the max count is found
            if ( enemyCount == maxEnemiesPerRow || enemiesQueriedCount == 3 ) {
                return false;
            }
        }
        // Make sure there's no enemies in the immediate 2-column neighbourhood
        for ( int i = 1; i <= 2; i++ ) {
            if ( doesSpotContainTile(_chunk, _col + i, _row, enemyMappings, MAIN_LAYER)
                 || doesSpotContainTile(_chunk, _col - i, _row, enemyMappings, MAIN_LAYER) ) {
                return false;
            }
        }
        // Make sure there's no gap above the enemy
        return doesSpotContainTile(_chunk, _col, _row + 4, CurrentIDSet.FloorIDs, MAIN_LAYER);
    }
    /// <summary>
    /// Returns true if coin can be placed at the node
    /// </summary>
    /// <param name="_chunk">Target chunk</param>
    /// <param name="_node">Node in the empty spot list to check</param>
    /// <param name="_coinId">Coin (as id) to set</param>
    public static bool IsSpotGoodForCoin( tk2dTileMap _chunk, LinkedListNode<Vector2> _node, int _coinId ) {
        int _col = (int)_node.Value.x;
        int _row = (int)_node.Value.y;
        return IsSpotEmpty(_chunk, _col - 1, _row, MAIN_LAYER) && IsSpotEmpty(_chunk, _col + 1, _row, MAIN_LAYER);
    }
    /// <summary>
    /// Returns true if breakable can be placed at the node
    /// </summary>
    /// <param name="_chunk">Target chunk</param>
    /// <param name="_node">Node in the empty spot list to check</param>
    /// <param name="_breakableId">Breakable (as id) to set</param>
    public static bool IsSpotGoodForBreakable( tk2dTileMap _chunk, LinkedListNode<Vector2> _node, int _breakableId ) {
        int _col = (int)_node.Value.x;
        int _row = (int)_node.Value.y;
        for ( int i = 1; i <= 2; i++ ) {
            // An empty spot within two columns either side is required, with no transporter,
            // breakable or flat floor there.
            bool isNotGood = doesSpotContainTile(_chunk, _col + i, _row, CurrentIDSet.SecretRoomTransporterID, MAIN_LAYER)
                             || doesSpotContainTile(_chunk, _col + i, _row, CurrentIDSet.BreakableID, MAIN_LAYER)
                             || doesSpotContainTile(_chunk, _col + i, _row, CurrentIDSet.FlatFloorIDs, MAIN_LAYER)
                             || doesSpotContainTile(_chunk, _col - i, _row, CurrentIDSet.SecretRoomTransporterID, MAIN_LAYER)
                             | doesSpotContainTile(_chunk, _col - i, _row, CurrentIDSet.BreakableID, MAIN_LAYER)
                             || doesSpotContainTile(_chunk, _col - i, _row, CurrentIDSet.FlatFloorIDs, MAIN_LAYER);
            if ( isNotGood ) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns true if turret can be placed at the node
    /// </summary>
    /// <param name="_chunk">Target chunk</param>
    /// <param name="_node">Node in the empty spot list to check</param>
    /// <param name="_turretId">Turret (as id) to set</param>
    public static bool IsSpotGoodForTurret( tk2dTileMap _chunk, LinkedListNode<Vector2> _node, int _turretId ) {
        int _col = (int)_node.Value.x;
        int _row = (int)_node.Value.y;
        int max = _chunk.width - 2;
        int min = 1;
        // Turrets only go in the first or last inner column, and never face another turret across
        // the row.
        int otherEnd = _col == min ? max : min;
        bool enemyDoorToTheSide = false;
        bool transporterAtEdge = false;
        for ( int i = min; !enemyDoorToTheSide && i <= max; i++ ) {
            enemyDoorToTheSide = _chunk.GetTile(i, _row, MAIN_LAYER) == CurrentIDSet.SwitchID;
        }
        // Also rejects a row where a transporter sits in an edge column.
        transporterAtEdge = (_chunk.GetTile(min - 1, _row, MAIN_LAYER) == CurrentIDSet.SecretRoomTransporterID) || (_chunk.GetTile(max + 1, _row, MAIN_LAYER) == CurrentIDSet.SecretRoomTransporterID);
        return (_col == min || _col == max)
                && !enemyDoorToTheSide
                && !transporterAtEdge
                && _chunk.GetTile(otherEnd, _row, MAIN_LAYER) != CurrentIDSet.TurretID
                && _chunk.GetTile(_col, _row + 5, MAIN_LAYER) != CurrentIDSet.TurretID
                && _chunk.GetTile(_col, _row - 5, MAIN_LAYER) != CurrentIDSet.TurretID;
    }

    /// <summary>
    /// Moves through a list of possible position vectors in a chunk and, with the given Func, determine if it should set an Id there
    /// </summary>
    /// <param name="_chunk">Target chunk</param>
    /// <param name="_emptySpots">List of spots that are "floors" with empty space above it</param>
    /// <param name="_tester">Tester.</param>
    /// <param name="_amount">Amount.</param>
    /// <param name="_getter">Getter.</param>
    public static void AddIdToChunk( tk2dTileMap _chunk, LinkedList<Vector2> _emptySpots, System.Func<tk2dTileMap, LinkedListNode<Vector2>, int, bool> _tester, float _amount, System.Func<int> _getter ) {
        // Rounds half to even, so 2.5 gives 2.
        int amountInt = Mathf.RoundToInt(_amount);
        LinkedListNode<Vector2> currNode = _emptySpots.First;
        int addCount = 0;
        while ( currNode != null && amountInt > 0 ) {
            // The next node is taken before removal, because removing a node detaches it from the
            // list.
            LinkedListNode<Vector2> nextNode = currNode.Next;
            // A new id is drawn for each spot, even when the spot is then rejected.
            int nextId = _getter();
            if ( _tester(_chunk, currNode, nextId) ) {
                _chunk.SetTile((int)currNode.Value.x, (int)currNode.Value.y, MAIN_LAYER, nextId);
                addCount++;
                _emptySpots.Remove(currNode);
            }
            currNode = nextNode;
            if ( addCount == amountInt ) {
                break;
            }

        }
    }
    #endregion
    /// <summary>
    /// Gets a linked list of empty spots constrained inclusively to the given row-set
    /// </summary>
    /// <returns>The empty spots.</returns>
    /// <param name="_chunk">Chunk to parse</param>
    /// <param name="_set">The TileIDSet to use</param>
    /// <param name="_startRow">Starting row (inclusive)</param>
    /// <param name="_endRow">Ending row (inclusive)</param>
    public static LinkedList<Vector2> GetEmptySpots( tk2dTileMap _chunk, TileIDSet _set, int _startRow, int _endRow ) {
        List<Vector2> emptySpots = new List<Vector2>(100);
        for ( int row = _startRow; row <= _endRow; row++ ) {
            // Columns run from 1 to width - 2, the inner columns, which matches the range used by
            // the row checks for enemies.
            for ( int col = 1; col <= _chunk.width - 2; col++ ) {
                if ( doesSpotContainTile(_chunk, col, row, _set.FlatFloorIDs, MAIN_LAYER)
                     && IsSpotEmpty(_chunk, col, row + 1, MAIN_LAYER) ) {
                    // Stores the empty tile above the floor, which is where the item is placed.
                    emptySpots.Add(new Vector2(col, row + 1));
                }
            }
        }
        // Shuffle it using Fisher-Yates.  Faster than Linq ordering I presume.
        for ( int i = emptySpots.Count - 1; i > 0; i-- ) {
            int rnd = Random.Range(0, i + 1);
            Vector2 temp = emptySpots[i];
            emptySpots[i] = emptySpots[rnd];
            emptySpots[rnd] = temp;
        }
        return new LinkedList<Vector2>(emptySpots);
    }
}
