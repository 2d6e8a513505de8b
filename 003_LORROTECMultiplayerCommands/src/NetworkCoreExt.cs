/*
 * Extension methods that copy vectors and quaternions field by field between SM_Core network types
 * and their UnityEngine counterparts, both ways, with the receiver's type choosing the Convert
 * overload.
 */
using System;
using SM_Core;

namespace LORROTEC.MultiplayerCommands
{
    public static class NetworkCoreExt
    {
        public static UnityEngine.Vector3 Convert(this SM_Core.Vector3f _this) { return new UnityEngine.Vector3(_this.X, _this.Y, _this.Z); }
        public static SM_Core.Vector3f Convert(this UnityEngine.Vector3 _this) {return new SM_Core.Vector3f( _this.x, _this.y, _this.z ); }

        /// <summary>
        /// Reads X, Y, Z as red, green, blue; Unity's three-argument Color constructor sets alpha
        /// to 1.
        /// </summary>
        public static UnityEngine.Color ConvertToColor(this SM_Core.Vector3f _this) { return new UnityEngine.Color(_this.X, _this.Y, _this.Z); }

        public static UnityEngine.Vector2 Convert(this SM_Core.Vector2f _this) {return new UnityEngine.Vector2( _this.X, _this.Y ); }
        public static SM_Core.Vector2f Convert(this UnityEngine.Vector2 _this) {return new SM_Core.Vector2f( _this.x, _this.y ); }

        /// <summary>
        /// Components pass across in X, Y, Z, W order, with no normalization.
        /// </summary>
        public static UnityEngine.Quaternion Convert(this SM_Core.Quaternion _this) { return new UnityEngine.Quaternion(_this.X, _this.Y, _this.Z, _this.W); }
        public static SM_Core.Quaternion Convert(this UnityEngine.Quaternion _this) { return new SM_Core.Quaternion(_this.x, _this.y, _this.z, _this.w); }
    }
}
