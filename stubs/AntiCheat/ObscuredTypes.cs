// Stand-in for the anti-cheat toolkit's obscured values (plain, not the vendor's code): the value is kept as is,
// in the serialised field `hiddenValue` (JsonUtility form: {"hiddenValue": 5}).
// Only implicit conversions both ways and ObscuredInt's ++: arithmetic
// and comparisons go through int, so that expressions like `int + ObscuredInt` stay unambiguous.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat { static class AntiCheatNamespace { } }
namespace CodeStage.AntiCheat.Storage { static class StorageNamespace { } }

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredInt
    {
        [SerializeField] int hiddenValue;
        public static implicit operator ObscuredInt(int value) { return new ObscuredInt { hiddenValue = value }; }
        public static implicit operator int(ObscuredInt value) { return value.hiddenValue; }
        public static ObscuredInt operator ++(ObscuredInt v) { return v.hiddenValue + 1; }
        public override string ToString() { return hiddenValue.ToString(); }
    }

    [Serializable]
    public struct ObscuredFloat
    {
        [SerializeField] float hiddenValue;
        public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat { hiddenValue = value }; }
        public static implicit operator float(ObscuredFloat value) { return value.hiddenValue; }
        public override string ToString() { return hiddenValue.ToString(); }
    }
}
