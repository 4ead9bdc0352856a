/*
 * Translates slot identifiers between three forms: the SLOTS enum, text names, and small integer
 * indices whose meaning depends on a BASE type. StringToSlot and SlotToString form a two-way pair
 * over the same names, and ByteToSlot and SlotToByte form a second pair over numbers. The numeric
 * pair does not round-trip on its own, because SlotToByte drops the base type: PROBE_A, PROBE_0
 * and CAP_0 all become 0, so turning that byte back into a slot needs the caller to supply the
 * matching BASE again. Input with no match falls back to SLOTS.UNKNOWN, string.Empty or 0 rather
 * than throwing.
 */
namespace ZalroLio
{
    public static class Conversions
    {
        /// <summary>
        /// Parses a slot name by exact, case-sensitive string match, so "CAP_12" gives SLOTS.CAP_12
        /// while "cap_12", " CAP_12" or "12" all end at UNKNOWN.
        /// </summary>
        public static SLOTS StringToSlot(string slot)
        {
            // A null argument matches no case label, so it also reaches the default branch instead
            // of throwing.
            switch(slot)
            {
                // The four lettered probe slots are named by the bare letter only, so "A" is
                // accepted but "PROBE_A" is not; every other slot uses its full enum name.
                case "A": return SLOTS.PROBE_A;
                case "B": return SLOTS.PROBE_B;
                case "C": return SLOTS.PROBE_C;
                case "D": return SLOTS.PROBE_D;
                case "PROBE_0": return SLOTS.PROBE_0;
                case "PROBE_1": return SLOTS.PROBE_1;
                case "PROBE_2": return SLOTS.PROBE_2;
                case "PROBE_3": return SLOTS.PROBE_3;
                case "PROBE_4": return SLOTS.PROBE_4;
                case "PROBE_5": return SLOTS.PROBE_5;
                case "PROBE_6": return SLOTS.PROBE_6;
                case "PROBE_7": return SLOTS.PROBE_7;
                // The CAP names run without gaps from CAP_0 to CAP_47, 48 names in all; a name
                // past that, such as "CAP_48", is not recognised.
                case "CAP_0": return SLOTS.CAP_0;
                case "CAP_1": return SLOTS.CAP_1;
                case "CAP_2": return SLOTS.CAP_2;
                case "CAP_3": return SLOTS.CAP_3;
                case "CAP_4": return SLOTS.CAP_4;
                case "CAP_5": return SLOTS.CAP_5;
                case "CAP_6": return SLOTS.CAP_6;
                case "CAP_7": return SLOTS.CAP_7;
                case "CAP_8": return SLOTS.CAP_8;
                case "CAP_9": return SLOTS.CAP_9;
                case "CAP_10": return SLOTS.CAP_10;
                case "CAP_11": return SLOTS.CAP_11;
                case "CAP_12": return SLOTS.CAP_12;
                case "CAP_13": return SLOTS.CAP_13;
                case "CAP_14": return SLOTS.CAP_14;
                case "CAP_15": return SLOTS.CAP_15;
                case "CAP_16": return SLOTS.CAP_16;
                case "CAP_17": return SLOTS.CAP_17;
                case "CAP_18": return SLOTS.CAP_18;
                case "CAP_19": return SLOTS.CAP_19;
                case "CAP_20": return SLOTS.CAP_20;
                case "CAP_21": return SLOTS.CAP_21;
                case "CAP_22": return SLOTS.CAP_22;
                case "CAP_23": return SLOTS.CAP_23;
                case "CAP_24": return SLOTS.CAP_24;
                case "CAP_25": return SLOTS.CAP_25;
                case "CAP_26": return SLOTS.CAP_26;
                case "CAP_27": return SLOTS.CAP_27;
                case "CAP_28": return SLOTS.CAP_28;
                case "CAP_29": return SLOTS.CAP_29;
                case "CAP_30": return SLOTS.CAP_30;
                case "CAP_31": return SLOTS.CAP_31;
                case "CAP_32": return SLOTS.CAP_32;
                case "CAP_33": return SLOTS.CAP_33;
                case "CAP_34": return SLOTS.CAP_34;
                case "CAP_35": return SLOTS.CAP_35;
                case "CAP_36": return SLOTS.CAP_36;
                case "CAP_37": return SLOTS.CAP_37;
                case "CAP_38": return SLOTS.CAP_38;
                case "CAP_39": return SLOTS.CAP_39;
                case "CAP_40": return SLOTS.CAP_40;
                case "CAP_41": return SLOTS.CAP_41;
                case "CAP_42": return SLOTS.CAP_42;
                case "CAP_43": return SLOTS.CAP_43;
                case "CAP_44": return SLOTS.CAP_44;
                case "CAP_45": return SLOTS.CAP_45;
                case "CAP_46": return SLOTS.CAP_46;
                case "CAP_47": return SLOTS.CAP_47;
                // ALL_SLOTS has a text name like any single slot, so it survives a round trip
                // through SlotToString and back.
                case "ALL_SLOTS": return SLOTS.ALL_SLOTS;
                default: return SLOTS.UNKNOWN;
            }
        }
        /// <summary>
        /// Inverse of StringToSlot: for each slot listed here, StringToSlot(SlotToString(s))
        /// returns s, e.g. PROBE_B becomes "B" and "B" becomes PROBE_B again. A case added to or
        /// changed in one switch has to be made in the other as well, or that round trip stops
        /// holding.
        /// </summary>
        public static string SlotToString(SLOTS slot)
        {
            switch (slot)
            {
                case SLOTS.PROBE_A: return "A";
                case SLOTS.PROBE_B: return "B";
                case SLOTS.PROBE_C: return "C";
                case SLOTS.PROBE_D: return "D";
                case SLOTS.PROBE_0: return "PROBE_0";
                case SLOTS.PROBE_1: return "PROBE_1";
                case SLOTS.PROBE_2: return "PROBE_2";
                case SLOTS.PROBE_3: return "PROBE_3";
                case SLOTS.PROBE_4: return "PROBE_4";
                case SLOTS.PROBE_5: return "PROBE_5";
                case SLOTS.PROBE_6: return "PROBE_6";
                case SLOTS.PROBE_7: return "PROBE_7";
                case SLOTS.CAP_0: return "CAP_0";
                case SLOTS.CAP_1: return "CAP_1";
                case SLOTS.CAP_2: return "CAP_2";
                case SLOTS.CAP_3: return "CAP_3";
                case SLOTS.CAP_4: return "CAP_4";
                case SLOTS.CAP_5: return "CAP_5";
                case SLOTS.CAP_6: return "CAP_6";
                case SLOTS.CAP_7: return "CAP_7";
                case SLOTS.CAP_8: return "CAP_8";
                case SLOTS.CAP_9: return "CAP_9";
                case SLOTS.CAP_10: return "CAP_10";
                case SLOTS.CAP_11: return "CAP_11";
                case SLOTS.CAP_12: return "CAP_12";
                case SLOTS.CAP_13: return "CAP_13";
                case SLOTS.CAP_14: return "CAP_14";
                case SLOTS.CAP_15: return "CAP_15";
                case SLOTS.CAP_16: return "CAP_16";
                case SLOTS.CAP_17: return "CAP_17";
                case SLOTS.CAP_18: return "CAP_18";
                case SLOTS.CAP_19: return "CAP_19";
                case SLOTS.CAP_20: return "CAP_20";
                case SLOTS.CAP_21: return "CAP_21";
                case SLOTS.CAP_22: return "CAP_22";
                case SLOTS.CAP_23: return "CAP_23";
                case SLOTS.CAP_24: return "CAP_24";
                case SLOTS.CAP_25: return "CAP_25";
                case SLOTS.CAP_26: return "CAP_26";
                case SLOTS.CAP_27: return "CAP_27";
                case SLOTS.CAP_28: return "CAP_28";
                case SLOTS.CAP_29: return "CAP_29";
                case SLOTS.CAP_30: return "CAP_30";
                case SLOTS.CAP_31: return "CAP_31";
                case SLOTS.CAP_32: return "CAP_32";
                case SLOTS.CAP_33: return "CAP_33";
                case SLOTS.CAP_34: return "CAP_34";
                case SLOTS.CAP_35: return "CAP_35";
                case SLOTS.CAP_36: return "CAP_36";
                case SLOTS.CAP_37: return "CAP_37";
                case SLOTS.CAP_38: return "CAP_38";
                case SLOTS.CAP_39: return "CAP_39";
                case SLOTS.CAP_40: return "CAP_40";
                case SLOTS.CAP_41: return "CAP_41";
                case SLOTS.CAP_42: return "CAP_42";
                case SLOTS.CAP_43: return "CAP_43";
                case SLOTS.CAP_44: return "CAP_44";
                case SLOTS.CAP_45: return "CAP_45";
                case SLOTS.CAP_46: return "CAP_46";
                case SLOTS.CAP_47: return "CAP_47";
                case SLOTS.ALL_SLOTS: return "ALL_SLOTS";
                // UNKNOWN and any enum value not listed above give an empty string rather than an
                // exception, so a caller that needs a visible name has to check for it.
                default: return string.Empty;
            }
        }
        /// <summary>
        /// Builds a slot from an index whose meaning depends on the base type: index 2 gives
        /// PROBE_C for BPX44, PROBE_2 for TWIN_PROBE and CAP_2 for TWIN_CAP. Each base accepts only
        /// its own range (0 to 3, 0 to 7, 0 to 47); any other index, and any base type not handled
        /// here, goes on to the checks after the outer switch.
        /// </summary>
        public static SLOTS ByteToSlot(BASE baseType, int nSlot)
        {
            switch (baseType)
            {
                // An index outside 0 to 3 breaks out of both switches instead of returning, so it
                // still reaches the 255 test below.
                case BASE.BPX44:
                    switch (nSlot)
                    {
                        case 0: return SLOTS.PROBE_A;
                        case 1: return SLOTS.PROBE_B;
                        case 2: return SLOTS.PROBE_C;
                        case 3: return SLOTS.PROBE_D;
                        default: break;
                    }
                    break;
                case BASE.TWIN_PROBE:
                    switch (nSlot)
                    {
                        case 0: return SLOTS.PROBE_0;
                        case 1: return SLOTS.PROBE_1;
                        case 2: return SLOTS.PROBE_2;
                        case 3: return SLOTS.PROBE_3;
                        case 4: return SLOTS.PROBE_4;
                        case 5: return SLOTS.PROBE_5;
                        case 6: return SLOTS.PROBE_6;
                        case 7: return SLOTS.PROBE_7;
                        default: break;
                    }
                    break;
                // This inner switch has no default, so an index above 47 simply leaves it and
                // reaches the same checks after the outer switch as the other base types.
                case BASE.TWIN_CAP:
                    switch (nSlot)
                    {
                        case 0: return SLOTS.CAP_0;
                        case 1: return SLOTS.CAP_1;
                        case 2: return SLOTS.CAP_2;
                        case 3: return SLOTS.CAP_3;
                        case 4: return SLOTS.CAP_4;
                        case 5: return SLOTS.CAP_5;
                        case 6: return SLOTS.CAP_6;
                        case 7: return SLOTS.CAP_7;
                        case 8: return SLOTS.CAP_8;
                        case 9: return SLOTS.CAP_9;
                        case 10: return SLOTS.CAP_10;
                        case 11: return SLOTS.CAP_11;
                        case 12: return SLOTS.CAP_12;
                        case 13: return SLOTS.CAP_13;
                        case 14: return SLOTS.CAP_14;
                        case 15: return SLOTS.CAP_15;
                        case 16: return SLOTS.CAP_16;
                        case 17: return SLOTS.CAP_17;
                        case 18: return SLOTS.CAP_18;
                        case 19: return SLOTS.CAP_19;
                        case 20: return SLOTS.CAP_20;
                        case 21: return SLOTS.CAP_21;
                        case 22: return SLOTS.CAP_22;
                        case 23: return SLOTS.CAP_23;
                        case 24: return SLOTS.CAP_24;
                        case 25: return SLOTS.CAP_25;
                        case 26: return SLOTS.CAP_26;
                        case 27: return SLOTS.CAP_27;
                        case 28: return SLOTS.CAP_28;
                        case 29: return SLOTS.CAP_29;
                        case 30: return SLOTS.CAP_30;
                        case 31: return SLOTS.CAP_31;
                        case 32: return SLOTS.CAP_32;
                        case 33: return SLOTS.CAP_33;
                        case 34: return SLOTS.CAP_34;
                        case 35: return SLOTS.CAP_35;
                        case 36: return SLOTS.CAP_36;
                        case 37: return SLOTS.CAP_37;
                        case 38: return SLOTS.CAP_38;
                        case 39: return SLOTS.CAP_39;
                        case 40: return SLOTS.CAP_40;
                        case 41: return SLOTS.CAP_41;
                        case 42: return SLOTS.CAP_42;
                        case 43: return SLOTS.CAP_43;
                        case 44: return SLOTS.CAP_44;
                        case 45: return SLOTS.CAP_45;
                        case 46: return SLOTS.CAP_46;
                        case 47: return SLOTS.CAP_47;
                    }
                    break;
            }
            // 255 means all slots whatever the base type, including base types the switch above
            // does not handle; for example ByteToSlot(BPX44, 255) gives ALL_SLOTS, while
            // ByteToSlot(BPX44, 4) gives UNKNOWN.
            if (nSlot == 255)
                return SLOTS.ALL_SLOTS;
            return SLOTS.UNKNOWN;
        }

        /// <summary>
        /// Reduces a slot to its index within its own group, the reverse of ByteToSlot for a known
        /// base type: CAP_12 gives 12, and ByteToSlot(TWIN_CAP, 12) restores CAP_12. The result
        /// carries no base type, so the same byte stands for slots of different groups.
        /// </summary>
        public static byte SlotToByte(SLOTS slot)
        {
            switch (slot)
            {
                // The letters map to positions 0 to 3 in the order A, B, C, D, matching the BPX44
                // branch of ByteToSlot.
                case SLOTS.PROBE_A: return 0;
                case SLOTS.PROBE_B: return 1;
                case SLOTS.PROBE_C: return 2;
                case SLOTS.PROBE_D: return 3;
                // PROBE_n returns n, so these bytes overlap the lettered probes and the low CAP
                // indices.
                case SLOTS.PROBE_0: return 0;
                case SLOTS.PROBE_1: return 1;
                case SLOTS.PROBE_2: return 2;
                case SLOTS.PROBE_3: return 3;
                case SLOTS.PROBE_4: return 4;
                case SLOTS.PROBE_5: return 5;
                case SLOTS.PROBE_6: return 6;
                case SLOTS.PROBE_7: return 7;
                case SLOTS.CAP_0: return 0;
                case SLOTS.CAP_1: return 1;
                case SLOTS.CAP_2: return 2;
                case SLOTS.CAP_3: return 3;
                case SLOTS.CAP_4: return 4;
                case SLOTS.CAP_5: return 5;
                case SLOTS.CAP_6: return 6;
                case SLOTS.CAP_7: return 7;
                case SLOTS.CAP_8: return 8;
                case SLOTS.CAP_9: return 9;
                case SLOTS.CAP_10: return 10;
                case SLOTS.CAP_11: return 11;
                case SLOTS.CAP_12: return 12;
                case SLOTS.CAP_13: return 13;
                case SLOTS.CAP_14: return 14;
                case SLOTS.CAP_15: return 15;
                case SLOTS.CAP_16: return 16;
                case SLOTS.CAP_17: return 17;
                case SLOTS.CAP_18: return 18;
                case SLOTS.CAP_19: return 19;
                case SLOTS.CAP_20: return 20;
                case SLOTS.CAP_21: return 21;
                case SLOTS.CAP_22: return 22;
                case SLOTS.CAP_23: return 23;
                case SLOTS.CAP_24: return 24;
                case SLOTS.CAP_25: return 25;
                case SLOTS.CAP_26: return 26;
                case SLOTS.CAP_27: return 27;
                case SLOTS.CAP_28: return 28;
                case SLOTS.CAP_29: return 29;
                case SLOTS.CAP_30: return 30;
                case SLOTS.CAP_31: return 31;
                case SLOTS.CAP_32: return 32;
                case SLOTS.CAP_33: return 33;
                case SLOTS.CAP_34: return 34;
                case SLOTS.CAP_35: return 35;
                case SLOTS.CAP_36: return 36;
                case SLOTS.CAP_37: return 37;
                case SLOTS.CAP_38: return 38;
                case SLOTS.CAP_39: return 39;
                case SLOTS.CAP_40: return 40;
                case SLOTS.CAP_41: return 41;
                case SLOTS.CAP_42: return 42;
                case SLOTS.CAP_43: return 43;
                case SLOTS.CAP_44: return 44;
                case SLOTS.CAP_45: return 45;
                case SLOTS.CAP_46: return 46;
                case SLOTS.CAP_47: return 47;
                // 255 is the same value that ByteToSlot turns back into ALL_SLOTS.
                case SLOTS.ALL_SLOTS: return 255;
                // UNKNOWN and unlisted values give 0, the same byte as PROBE_A, PROBE_0 or CAP_0,
                // so the byte alone cannot tell them apart.
                default:
                    return 0;
            }
        }
    }
}
