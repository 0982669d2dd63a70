using UnityEngine;

/// <summary>
/// Tags a chunk with where its floor gap sits and whether it should be offered yet, so a chunk can
/// be chosen that leaves a safe crossing.
/// </summary>
public class BChunkLabel : MonoBehaviour {
    public enum GapLocation {
        Left,
        LeftMiddle,
        Middle,
        RightMiddle,
        Right,
        Split,
        InnerSplit,
        Multi
    }

    [SerializeField]
    private GapLocation gap;
    [SerializeField]
    private Gear prerequisiteGear;
    [SerializeField]
    private bool switchDoor;
    [SerializeField]
    private bool conveyorBelt;
    [SerializeField]
    private float weight = 1f;
    public float Weight {
        get {
            // Switch-door and conveyor chunks get zero weight, so they are never chosen, until the
            // current level passes the matching difficulty gate.
            if ( switchDoor && !EnvironmentManager.DoesCurrentLevelPass ( DesignValues.Difficulty.FirstSwitchDoor ) ) {
                return 0f;
            }
            if ( conveyorBelt && !EnvironmentManager.DoesCurrentLevelPass ( DesignValues.Difficulty.FirstConveyorBelt ) ) {
                return 0f;
            }
			// A gear prerequisite overrides the serialized weight: 0.3 if the player can use the
			// gear, otherwise 0.05, so such chunks stay rare but possible.
			if ( prerequisiteGear == Gear.None ) {
				return weight;
			}
			if ( PlayerManager.CanUseGear ( prerequisiteGear ) ) {
				return 0.3f;
			}
			return 0.05f;
        }
    }

    /// <summary>
    /// Determines whether the chunk has a safe way to pass from one side to the other.
    /// </summary>
    /// <returns><c>true</c> if this instance is safe the specified _loc; otherwise, <c>false</c>.</returns>
    /// <param name="_loc">Location.</param>
    public bool IsSafe( GapLocation _loc ) {
        // A chunk counts as safe when its own gap does not overlap the given gap. For example, a
        // Split gap at both edges conflicts with a Left, Right, Split or Multi gap.
        switch ( _loc ) {
            case GapLocation.Left:
                return gap != GapLocation.Left && gap != GapLocation.Split && gap != GapLocation.Multi;
            case GapLocation.LeftMiddle:
                return gap != GapLocation.LeftMiddle && gap != GapLocation.InnerSplit;
            case GapLocation.Middle:
                return gap != GapLocation.Middle && gap != GapLocation.Multi;
            case GapLocation.RightMiddle:
                return gap != GapLocation.RightMiddle && gap != GapLocation.InnerSplit;
            case GapLocation.Right:
                return gap != GapLocation.Right && gap != GapLocation.Split && gap != GapLocation.Multi;
            case GapLocation.Split:
                return gap != GapLocation.Left && gap != GapLocation.Split && gap != GapLocation.Right && gap != GapLocation.Multi;
            case GapLocation.InnerSplit:
                return gap != GapLocation.LeftMiddle && gap != GapLocation.InnerSplit && gap != GapLocation.RightMiddle;
            case GapLocation.Multi:
                // Multi is only safe against inner gaps, since Multi overlaps the edges and the
                // middle.
                return gap == GapLocation.LeftMiddle || gap == GapLocation.RightMiddle || gap == GapLocation.InnerSplit;
        }
        // Reached only for a value outside the enum.
        return false;
    }

    public GapLocation Gap {
        get {
            return gap;
        }
    }

    public Gear Prereq {
        get {
            return prerequisiteGear;
        }
    }
}
