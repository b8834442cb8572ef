/*
 * Maps a source address to a description through three separate lookup tables, each covering one
 * contiguous band of addresses: 0..70, 168..207 and 232..255. GetDescription tries the bands in
 * ascending order and subtracts each band's first address to get a zero-based index into that
 * band's table. Addresses in the gaps between bands, 71..167 and 208..231, fall through to the
 * shared reserved description, and any value of 256 or more gets an empty string. Each table's
 * entries must stay in address order with no holes, because an entry's position in the array is
 * what ties its string to an address.
 */
namespace Dorvodor.DeviceTester
{
    using System;

    /// <summary>
    /// The known source addresses (SAs)
    /// </summary>
    public static class SAs
    {
        /// <summary>
        /// Gets the description for a specific source address
        /// </summary>
        /// <param name="usSA">Source address</param>
        /// <returns>A string with the description</returns>
        public static String GetDescription(UInt16 usSA)
        {
            // No lower bound is needed because the parameter is unsigned, so 0..70 index the first
            // table directly, and its 71 entries end at index 70.
            if (usSA <= 70)
            {
                // Here the address itself is the index, so address 12 returns SA_12.
                return Descriptions_0_70[usSA];
            }

            // Addresses 71..167 fail this test and the next one, and end at the reserved fallback
            // below.
            if (usSA >= 168 && usSA <= 207)
            {
                // This 40-entry table starts at 168, so for example 200 - 168 = 32 selects SA_200.
                return Descriptions_168_207[usSA - 168];
            }

            // The last band runs up to 255, the largest value a single byte can hold, and
            // addresses 208..231 miss it as well as the band above.
            if (usSA >= 232 && usSA <= 255)
            {
                // The table has 24 entries, so 240 - 232 = 8 selects SA_240, and 255 maps to index
                // 23, the last slot.
                return Descriptions_232_255[usSA - 232];
            }

            // Only the gaps 71..167 and 208..231 can reach this test, since every other value
            // below 256 was handled above.
            if (usSA < 256)
            {
                return Strings.DESCRIPTION_RESERVED;
            }

            // Values from 256 up to 65535 are not treated as reserved and yield an empty string
            // instead, which differs from the reserved text returned for the gaps.
            return string.Empty;
        }

        /// <summary>
        /// The list of SAs in [000 .. 070] and their description
        /// </summary>
        private static string[] Descriptions_0_70 = new string[]
        {
            Strings.SA_0,
            Strings.SA_1,
            Strings.SA_2,
            Strings.SA_3,
            Strings.SA_4,
            Strings.SA_5,
            Strings.SA_6,
            Strings.SA_7,
            Strings.SA_8,
            Strings.SA_9,
            Strings.SA_10,
            Strings.SA_11,
            Strings.SA_12,
            Strings.SA_13,
            Strings.SA_14,
            Strings.SA_15,
            Strings.SA_16,
            Strings.SA_17,
            Strings.SA_18,
            Strings.SA_19,
            Strings.SA_20,
            Strings.SA_21,
            Strings.SA_22,
            Strings.SA_23,
            Strings.SA_24,
            Strings.SA_25,
            Strings.SA_26,
            Strings.SA_27,
            Strings.SA_28,
            Strings.SA_29,
            Strings.SA_30,
            Strings.SA_31,
            Strings.SA_32,
            Strings.SA_33,
            Strings.SA_34,
            Strings.SA_35,
            Strings.SA_36,
            Strings.SA_37,
            Strings.SA_38,
            Strings.SA_39,
            Strings.SA_40,
            Strings.SA_41,
            Strings.SA_42,
            Strings.SA_43,
            Strings.SA_44,
            Strings.SA_45,
            Strings.SA_46,
            Strings.SA_47,
            Strings.SA_48,
            Strings.SA_49,
            Strings.SA_50,
            Strings.SA_51,
            Strings.SA_52,
            Strings.SA_53,
            Strings.SA_54,
            Strings.SA_55,
            Strings.SA_56,
            Strings.SA_57,
            Strings.SA_58,
            Strings.SA_59,
            Strings.SA_60,
            Strings.SA_61,
            Strings.SA_62,
            Strings.SA_63,
            Strings.SA_64,
            Strings.SA_65,
            Strings.SA_66,
            Strings.SA_67,
            Strings.SA_68,
            Strings.SA_69,
            Strings.SA_70
        };

        /// <summary>
        /// The list of SAs in [168 .. 207] and their description
        /// </summary>
        private static string[] Descriptions_168_207 = new string[]
        {
            Strings.SA_168,
            Strings.SA_169,
            Strings.SA_170,
            Strings.SA_171,
            Strings.SA_172,
            Strings.SA_173,
            Strings.SA_174,
            Strings.SA_175,
            Strings.SA_176,
            Strings.SA_177,
            Strings.SA_178,
            Strings.SA_179,
            Strings.SA_180,
            Strings.SA_181,
            Strings.SA_182,
            Strings.SA_183,
            Strings.SA_184,
            Strings.SA_185,
            Strings.SA_186,
            Strings.SA_187,
            Strings.SA_188,
            Strings.SA_189,
            Strings.SA_190,
            Strings.SA_191,
            Strings.SA_192,
            Strings.SA_193,
            Strings.SA_194,
            Strings.SA_195,
            Strings.SA_196,
            Strings.SA_197,
            Strings.SA_198,
            Strings.SA_199,
            Strings.SA_200,
            Strings.SA_201,
            Strings.SA_202,
            Strings.SA_203,
            Strings.SA_204,
            Strings.SA_205,
            Strings.SA_206,
            Strings.SA_207
        };

        /// <summary>
        /// The list of SAs in [232 .. 255] and their description
        /// </summary>
        private static string[] Descriptions_232_255 = new string[]
        {
            Strings.SA_232,
            Strings.SA_233,
            Strings.SA_234,
            Strings.SA_235,
            Strings.SA_236,
            Strings.SA_237,
            Strings.SA_238,
            Strings.SA_239,
            Strings.SA_240,
            Strings.SA_241,
            Strings.SA_242,
            Strings.SA_243,
            Strings.SA_244,
            Strings.SA_245,
            Strings.SA_246,
            Strings.SA_247,
            Strings.SA_248,
            Strings.SA_249,
            Strings.SA_250,
            Strings.SA_251,
            Strings.SA_252,
            Strings.SA_253,
            Strings.SA_254,
            Strings.SA_255
        };
    }
}
