/*
 * Holds one direction's targeting result and orders results so that sorting puts the one to act on
 * first. The ordering goes by the sight state's numeric value, then by smaller distance, then by
 * Deemphasize, with false before true. For example, two equal sight states at distance 3, one of
 * them deemphasized, put the other one first. The properties are settable, and TurretBase rewrites
 * TargetSightState in place.
 */
using System.Collections.Generic;
using GalraLin;
using GalraLin.Turret;
using Microsoft.Xna.Framework;

namespace World.Elements.Enemies
{
    public class TurretTargetState
    {
        #region public TargetSightState TargetSightState { get; set; }

        public TargetSightState TargetSightState { get; set; }
        #endregion

        #region public Direction DirectionToTarget { get; set; }

        public Direction DirectionToTarget { get; set; }
        #endregion

        #region public Point TargetLocation { get; set; }

        public Point TargetLocation { get; set; }
        #endregion

        #region public int DistanceToTarget { get; set; }

        public int DistanceToTarget { get; set; }
        #endregion

        #region public bool Deemphasize { get; set; }

        public bool Deemphasize { get; set; }
        #endregion
    }

    public class TurretTargetStateComparer : Comparer<TurretTargetState>
    {
        /// <summary>
        /// A single shared instance; the comparer keeps no state, so one is enough for every sort.
        /// </summary>
        private static TurretTargetStateComparer _instance = new TurretTargetStateComparer();

        public static TurretTargetStateComparer Instance
        {
            get { return _instance; }
        }

        public override int Compare(TurretTargetState x, TurretTargetState y)
        {
            if (x.TargetSightState != y.TargetSightState)
            {
                return Comparer<int>.Default.Compare((int)x.TargetSightState, (int)y.TargetSightState);
            }
            if (x.DistanceToTarget != y.DistanceToTarget)
            {
                return Comparer<int>.Default.Compare(x.DistanceToTarget, y.DistanceToTarget);
            }
            return Comparer<bool>.Default.Compare(x.Deemphasize, y.Deemphasize);
        }

        /// <summary>
        /// Ranks a state against a loose sight state and distance with the same first two keys,
        /// leaving out Deemphasize.
        /// </summary>
        public int Compare(TurretTargetState turretTargetState, TargetSightState targetSightState, int distanceToTarget)
        {
            if (turretTargetState.TargetSightState != targetSightState)
            {
                return Comparer<int>.Default.Compare((int)turretTargetState.TargetSightState, (int)targetSightState);
            }
            return Comparer<int>.Default.Compare(turretTargetState.DistanceToTarget, distanceToTarget);
        }
    }
}
