/*
 * Immutable pair of a display colour and a visibility flag for a channel, compared on both fields.
 */
using System;

namespace NS_3D_Projection
{
    public readonly struct Gen5ChannelStatus : IEquatable<Gen5ChannelStatus>
    {
        // Properties
        public System.Drawing.Color ColorStatus { get; }
        public bool VisibleStatus { get; }

        // Constructor
        public Gen5ChannelStatus(System.Drawing.Color colorStatus, bool visibilityStatus)
        {
            ColorStatus = colorStatus;
            VisibleStatus = visibilityStatus;
        }

        #region Equatable and Hashing Members
        public bool Equals(Gen5ChannelStatus other)
        {
            return ColorStatus == other.ColorStatus && VisibleStatus == other.VisibleStatus;
        }

        public override int GetHashCode()
        {
            // The hash uses only the colour, so two values differing just in visibility share a
            // hash but compare unequal.
            return 1424816263 + ColorStatus.GetHashCode();
        }
        #endregion
    }
}
