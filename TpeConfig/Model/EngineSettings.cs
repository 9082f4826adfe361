/*
 * Holds the touch engine settings and moves them to and from binary values under one
 * HKEY_CURRENT_USER key. SettingsFlag is a bitmask that each bool property reads and edits one bit
 * of. The three speeds are saved as three 32-bit floats in one 12-byte value. Process names for
 * the whitelist are packed into fixed 100-byte slots, with a separate value holding how many slots
 * are in use. LoadSettings and SaveSettings write and read the same layout, so changing one means
 * changing the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Win32;

namespace TpeConfig.Model
{
    class BgWorkerSettings
    {

    }
    public class EngineSettings
    {
        /// <summary>
        /// Each member is one bit; the eleven bits together fit inside 0x7FF.
        /// </summary>
        public enum SettingsFlagEnum
        {
            JTMF_VERTICALSCROLL = 0x1,
            JTMF_HORIZONTALSCROLL = 0x2,
            JTMF_NATURALDIRECTION = 0x4,
            JTMF_OMNISCROLL = 0x8,
            JTMF_LRGESTURE = 0x10,
            JTMF_THREEFINGERDRAG = 0x20,
            JTMF_TWOFINGERTAP = 0x40,
            JTMF_THREEFINGERTAP = 0x80,
            JTMF_WINDOWSWITCHER = 0x100,
            JTMF_NATURALSCROLL = 0x200,
            JTMF_TOUCHSCROLLALL = 0x400,
        }

        public const string JTC_HKEY_PATH = @"Software\RalviVex\Touch";
        /// <summary>
        /// Size in bytes of each whitelist name slot in the packed registry value.
        /// </summary>
        public const int STRING_CFG_MAX_LENGTH = 100;
        /// <summary>
        /// Number of slots SaveSettings allocates, so the saved whitelist value is always 25,600
        /// bytes.
        /// </summary>
        public const int WHITELIST_MAX_COUNT = 256;

        /// <summary>
        /// Bitmask behind every bool property below; it is loaded and saved as one four-byte value.
        /// </summary>
        public int SettingsFlag;
        /// <summary>
        /// Filled by LoadSettings and used as the number of slots to read; SaveSettings writes the
        /// count from the list instead.
        /// </summary>
        public int WhiteListProcessCount;
        public List<string> WhiteListProcess = new List<string>();

        private decimal _TaskSwitcherSpeed;
        /// <summary>
        /// Kept as decimal here but saved as a 32-bit float, so values round to float precision on
        /// the way to the registry.
        /// </summary>
        public decimal TaskSwitcherSpeed
        {
            get { return _TaskSwitcherSpeed; }
            set { _TaskSwitcherSpeed = value; }
        }

        private decimal _VerticalScrollSpeed;
        public decimal VerticalScrollSpeed
        {
            get { return _VerticalScrollSpeed; }
            set { _VerticalScrollSpeed = value; }
        }

        private decimal _HorizontalScrollSpeed;
        public decimal HorizontalScrollSpeed
        {
            get { return _HorizontalScrollSpeed; }
            set { _HorizontalScrollSpeed = value; }
        }
        
        /// <summary>
        /// Setting true ORs the bit in; setting false ANDs with 0x7FF minus the bit, so from 0x5
        /// clearing this gives 0x5 &amp; 0x7FE = 0x4. Clearing any flag this way also drops bits
        /// above 0x7FF, and the other properties follow the same pattern.
        /// </summary>
        public bool VerticalScroll { 
            get { return (SettingsFlag & (int)SettingsFlagEnum.JTMF_VERTICALSCROLL) > 0; } 
            set { SettingsFlag = value ? SettingsFlag | (int)SettingsFlagEnum.JTMF_VERTICALSCROLL : SettingsFlag & (0x7FF & ~(int)SettingsFlagEnum.JTMF_VERTICALSCROLL); } 
        }

        public bool HorizontalScroll { 
            get { return (SettingsFlag & (int)SettingsFlagEnum.JTMF_HORIZONTALSCROLL) > 0; }
            set { SettingsFlag = value ? SettingsFlag | (int)SettingsFlagEnum.JTMF_HORIZONTALSCROLL : SettingsFlag & (0x7FF & ~(int)SettingsFlagEnum.JTMF_HORIZONTALSCROLL); } 
        }

        public bool NaturalDirection { 
            get { return (SettingsFlag & (int)SettingsFlagEnum.JTMF_NATURALDIRECTION) > 0; } 
            set { SettingsFlag = value ? SettingsFlag | (int)SettingsFlagEnum.JTMF_NATURALDIRECTION : SettingsFlag & (0x7FF & ~(int)SettingsFlagEnum.JTMF_NATURALDIRECTION); } 
        }

        public bool OmniScroll { 
            get { return (SettingsFlag & (int)SettingsFlagEnum.JTMF_OMNISCROLL) > 0; } 
            set { SettingsFlag = value ? SettingsFlag | (int)SettingsFlagEnum.JTMF_OMNISCROLL : SettingsFlag & (0x7FF & ~(int)SettingsFlagEnum.JTMF_OMNISCROLL); } 
        }

        public bool LrGesture { 
            get { return (SettingsFlag & (int)SettingsFlagEnum.JTMF_LRGESTURE) > 0; } 
            set { SettingsFlag = value ? SettingsFlag | (int)SettingsFlagEnum.JTMF_LRGESTURE : SettingsFlag & (0x7FF & ~(int)SettingsFlagEnum.JTMF_LRGESTURE); } 
        }

        public bool ThreeFingerDrag { 
            get { return (SettingsFlag & (int)SettingsFlagEnum.JTMF_THREEFINGERDRAG) > 0; } 
            set { SettingsFlag = value ? SettingsFlag | (int)SettingsFlagEnum.JTMF_THREEFINGERDRAG : SettingsFlag & (0x7FF & ~(int)SettingsFlagEnum.JTMF_THREEFINGERDRAG); } 
        }

        public bool TwoFingerTap { 
            get { return (SettingsFlag & (int)SettingsFlagEnum.JTMF_TWOFINGERTAP) > 0; } 
            set { SettingsFlag = value ? SettingsFlag | (int)SettingsFlagEnum.JTMF_TWOFINGERTAP : SettingsFlag & (0x7FF & ~(int)SettingsFlagEnum.JTMF_TWOFINGERTAP); } 
        }

        public bool ThreeFingerTap
        {
            get { return (SettingsFlag & (int)SettingsFlagEnum.JTMF_THREEFINGERTAP) > 0; }
            set { SettingsFlag = value ? SettingsFlag | (int)SettingsFlagEnum.JTMF_THREEFINGERTAP : SettingsFlag & (0x7FF & ~(int)SettingsFlagEnum.JTMF_THREEFINGERTAP); } 
        }

        public bool WindowSwitcher { 
            get { return (SettingsFlag & (int)SettingsFlagEnum.JTMF_WINDOWSWITCHER) > 0; } 
            set { SettingsFlag = value ? SettingsFlag | (int)SettingsFlagEnum.JTMF_WINDOWSWITCHER : SettingsFlag & (0x7FF & ~(int)SettingsFlagEnum.JTMF_WINDOWSWITCHER); } 
        }

        public bool NaturalScroll { 
            get { return (SettingsFlag & (int)SettingsFlagEnum.JTMF_NATURALSCROLL) > 0; } 
            set { SettingsFlag = value ? SettingsFlag | (int)SettingsFlagEnum.JTMF_NATURALSCROLL : SettingsFlag & (0x7FF & ~(int)SettingsFlagEnum.JTMF_NATURALSCROLL); } 
        }

        public bool TouchScrollAll { 
            get { return (SettingsFlag & (int)SettingsFlagEnum.JTMF_TOUCHSCROLLALL) > 0; } 
            set { SettingsFlag = value ? SettingsFlag | (int)SettingsFlagEnum.JTMF_TOUCHSCROLLALL : SettingsFlag & (0x7FF & ~(int)SettingsFlagEnum.JTMF_TOUCHSCROLLALL); } 
        }

        /// <summary>
        /// Reads each registry value on its own, filling in zero defaults where one is missing, and
        /// returns a new instance.
        /// </summary>
        public static EngineSettings LoadSettings()
        {
            var result = new EngineSettings();

            // A missing value, or on first run a missing key, makes GetValue return null, which
            // reads as four zero bytes, so every switch is off.
            result.SettingsFlag = BitConverter.ToInt32((byte[])
                    Registry.GetValue(@"HKEY_CURRENT_USER\" + JTC_HKEY_PATH, "AppSettingsFlag", null) ?? BitConverter.GetBytes(0), 0);

            // With no stored value, the fallback is twelve zero bytes, which makes all three
            // speeds zero.
            var buffer = (byte[])Registry.GetValue(@"HKEY_CURRENT_USER\" + JTC_HKEY_PATH, "AppAuxSettingStruct", null)
                ?? Common.ConcatArray(Common.ConcatArray(BitConverter.GetBytes(0), BitConverter.GetBytes(0)), BitConverter.GetBytes(0));
            // The byte offsets 0, 4 and 8 match the order SaveSettings writes: task switcher, then
            // vertical, then horizontal.
            result.TaskSwitcherSpeed = (decimal)BitConverter.ToSingle(buffer, 0);
            result.VerticalScrollSpeed = (decimal)BitConverter.ToSingle(buffer, 4);
            result.HorizontalScrollSpeed = (decimal)BitConverter.ToSingle(buffer, 8);
            
            result.WhiteListProcessCount = BitConverter.ToInt32((byte[])
                Registry.GetValue(@"HKEY_CURRENT_USER\" + JTC_HKEY_PATH, "WhiteListProcessCount", null) ?? BitConverter.GetBytes(0), 0);

            // A missing value yields an empty array, so this only reads correctly when the stored
            // count is zero.
            var whitelist = (byte[])Registry.GetValue(@"HKEY_CURRENT_USER\" + JTC_HKEY_PATH, "WhiteListProcess", new byte[]{});

            // The loop trusts the stored count rather than the size of the buffer.
            for (int i = 0; i < result.WhiteListProcessCount; i++)
            {
                // Slot i starts at byte i * 100, so i = 2 reads bytes 200 through 299.
                var name = Encoding.ASCII.GetString(whitelist, (i * STRING_CFG_MAX_LENGTH), STRING_CFG_MAX_LENGTH);
                // Each name ends at the first zero byte in its slot; the zero padding comes from
                // the empty buffer in SaveSettings.
                name = name.Substring(0, name.IndexOf('\0', 0));
                result.WhiteListProcess.Add(name);
            }
            return result;
        }

        /// <summary>
        /// Writes the same four values that LoadSettings reads, each as binary.
        /// </summary>
        public static void SaveSettings(EngineSettings data)
        {
            Registry.SetValue(@"HKEY_CURRENT_USER\" + JTC_HKEY_PATH, "AppSettingsFlag", BitConverter.GetBytes(data.SettingsFlag), RegistryValueKind.Binary);
            // The order task switcher, vertical, horizontal sets the offsets 0, 4 and 8 that
            // LoadSettings reads.
            var buffer = Common.ConcatArray(BitConverter.GetBytes((float)data.TaskSwitcherSpeed), 
                Common.ConcatArray(BitConverter.GetBytes((float)data.VerticalScrollSpeed),  BitConverter.GetBytes((float)data.HorizontalScrollSpeed)));
            Registry.SetValue(@"HKEY_CURRENT_USER\" + JTC_HKEY_PATH, "AppAuxSettingStruct", buffer, RegistryValueKind.Binary);

            // The new array starts all zero, so bytes after each name and unused slots stay zero,
            // which supplies the terminator LoadSettings looks for.
            var whitelist = new byte[WHITELIST_MAX_COUNT * STRING_CFG_MAX_LENGTH];
            for (int i = 0; i < data.WhiteListProcess.Count; i++)
            {
                var name = Encoding.ASCII.GetBytes(data.WhiteListProcess[i]);
                for (int j = 0; j < name.Length; j++)
                {
                    whitelist[(i * STRING_CFG_MAX_LENGTH) + j] = name[j];
                }
            }
            Registry.SetValue(@"HKEY_CURRENT_USER\" + JTC_HKEY_PATH, "WhiteListProcess", whitelist, RegistryValueKind.Binary);
            // The count comes from the list's length, not from the WhiteListProcessCount field.
            Registry.SetValue(@"HKEY_CURRENT_USER\" + JTC_HKEY_PATH, "WhiteListProcessCount", BitConverter.GetBytes(data.WhiteListProcess.Count), RegistryValueKind.Binary);
        }
    }
}
