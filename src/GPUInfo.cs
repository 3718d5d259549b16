/*
 * Immutable value type recording one graphics adapter's memory, availability code, colour depth
 * and identifying strings, set once by the constructor and compared field by field.
 */
using System;

namespace NS_3D_Projection
{
    public readonly struct GPUInfo : IEquatable<GPUInfo>
    {
        // Properties
        public uint AdapterRAM { get; }
        public ushort Availability { get; }
        public uint CurrentBitsPerPixel { get; }
        public string Caption { get; }
        public string DeviceID { get; }
        public string DriverVersion { get; }
        public string SystemName { get; }

        public GPUInfo(uint ram, ushort availability, uint bitsPerPixel, string caption,
                       string deviceID, string driverVersion, string systemName)
        {
            AdapterRAM = ram;
            Availability = availability;
            CurrentBitsPerPixel = bitsPerPixel;
            Caption = caption;
            DeviceID = deviceID;
            DriverVersion = driverVersion;
            SystemName = systemName;
        }

        #region Equatable and Hash Members
        /// <summary>
        /// All seven properties must match; string fields use ordinal comparison, where two nulls
        /// count as equal.
        /// </summary>
        public bool Equals(GPUInfo other)
        {
            return
                AdapterRAM == other.AdapterRAM && Availability == other.Availability &&
                CurrentBitsPerPixel == other.CurrentBitsPerPixel && Caption == other.Caption &&
                DeviceID == other.DeviceID && DriverVersion == other.DriverVersion &&
                SystemName == other.SystemName;
        }

        public override int GetHashCode()
        {
            // Only CurrentBitsPerPixel feeds the hash, so equal values always hash alike, while
            // adapters that differ in other fields but share a colour depth collide.
            return 1424816263 + CurrentBitsPerPixel.GetHashCode();
        }
        #endregion
    }
}
