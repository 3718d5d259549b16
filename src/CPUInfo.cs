/*
 * Immutable value type holding one processor's core counts, clock speeds, identifying strings and
 * logical processor count, all fixed by the constructor. Equality compares all nine properties,
 * and the hash folds the same nine values together, so instances can serve as dictionary keys or
 * set members.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace NS_3D_Projection
{
    public readonly struct CPUInfo : IEquatable<CPUInfo>
    {
        public uint Cores { get; }
        public uint CoresEnabled { get; }
        public uint CurClockSpeed { get; }
        public uint MaxClockSpeed { get; }
        public string DeviceID { get; }
        public string Description { get; }
        public string Name { get; }
        public string SystemName { get; }
        public uint LogicalProcessors { get; }

        //Custom constructor
        public CPUInfo(uint cores, uint coresEnabled, uint curClockSpeed, uint maxClockSpeed,
                       string deviceID, string description, string name, string systemName, uint logicalProcessors)
        {
            // Values are stored as passed with no range or null checks, so the string properties
            // may hold null.
            Cores = cores;
            CoresEnabled = coresEnabled;
            CurClockSpeed = curClockSpeed;
            MaxClockSpeed = maxClockSpeed;

            DeviceID = deviceID;
            Description = description;
            Name = name;
            SystemName = systemName;

            LogicalProcessors = logicalProcessors;
        }

        #region Equatable and Hash Members
        /// <summary>
        /// Strings compare with the string equality operator, which is ordinal and case-sensitive,
        /// so two null strings match and a null never matches a non-null one.
        /// </summary>
        public bool Equals(CPUInfo other)
        {
            return
                Cores == other.Cores && CoresEnabled == other.CoresEnabled &&
                CurClockSpeed == other.CurClockSpeed && MaxClockSpeed == other.MaxClockSpeed &&
                DeviceID == other.DeviceID && Description == other.Description &&
                Name == other.Name && SystemName == other.SystemName &&
                LogicalProcessors == other.LogicalProcessors;
        }

        public override int GetHashCode()
        {
            // Each step multiplies the running value by the same constant and adds the next
            // field's hash, so field order changes the result; null strings contribute zero
            // through EqualityComparer<string>.Default.
            int hashCode = -1743680006;
            hashCode = hashCode * -1521134295 + Cores.GetHashCode();
            hashCode = hashCode * -1521134295 + CoresEnabled.GetHashCode();
            hashCode = hashCode * -1521134295 + CurClockSpeed.GetHashCode();
            hashCode = hashCode * -1521134295 + MaxClockSpeed.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(DeviceID);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Description);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(SystemName);
            hashCode = hashCode * -1521134295 + LogicalProcessors.GetHashCode();
            return hashCode;
        }
        #endregion
    }
}
