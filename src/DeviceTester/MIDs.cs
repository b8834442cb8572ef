/*
 * Turns a 16-bit message identifier into readable text by looking it up in a fixed table of
 * strings. Only identifiers 128 through 250 have their own entry. Every other value, including
 * 0..127 and anything above 250, maps to the shared reserved description. An entry's position in
 * the static array encodes its identifier, so GetDescription subtracts the base of 128 before
 * indexing, and the array order must match the identifiers one to one.
 */
namespace Dorvodor.DeviceTester
{
    using System;

    /// <summary>
    /// The known message identifiers (MIDs)
    /// </summary>
    public static class MIDs
    {
        /// <summary>
        /// Returns the description for a message identifier without throwing for any UInt16 input,
        /// because the range check runs before the array is indexed.
        /// </summary>
        public static String GetDescription(UInt16 usMID)
        {
            // These bounds match the table: 128 is index 0 and 250 is index 122, the last of its
            // 123 entries. Widening the range without adding entries in order would push the index
            // past the end of the array or return the wrong text.
            if(usMID<128 || usMID>250)
            {
                // Values outside 128..250, such as 5 or 300, all share this one reserved
                // description instead of failing.
                return Strings.DESCRIPTION_RESERVED;
            }

            // Subtracting the base turns the identifier into a zero-based position, so for example
            // 130 - 128 = 2 picks MID_130, the third entry.
            return Descriptions[usMID - 128];
        }

        /// <summary>
        /// The list of MIDs and their description
        /// </summary>
        static string[] Descriptions = new string[]
        {
            Strings.MID_128,
            Strings.MID_129,
            Strings.MID_130,
            Strings.MID_131,
            Strings.MID_132,
            Strings.MID_133,
            Strings.MID_134,
            Strings.MID_135,
            Strings.MID_136,
            Strings.MID_137,
            Strings.MID_138,
            Strings.MID_139,
            Strings.MID_140,
            Strings.MID_141,
            Strings.MID_142,
            Strings.MID_143,
            Strings.MID_144,
            Strings.MID_145,
            Strings.MID_146,
            Strings.MID_147,
            Strings.MID_148,
            Strings.MID_149,
            Strings.MID_150,
            Strings.MID_151,
            Strings.MID_152,
            Strings.MID_153,
            Strings.MID_154,
            Strings.MID_155,
            Strings.MID_156,
            Strings.MID_157,
            Strings.MID_158,
            Strings.MID_159,
            Strings.MID_160,
            Strings.MID_161,
            Strings.MID_162,
            Strings.MID_163,
            Strings.MID_164,
            Strings.MID_165,
            Strings.MID_166,
            Strings.MID_167,
            Strings.MID_168,
            Strings.MID_169,
            Strings.MID_170,
            Strings.MID_171,
            Strings.MID_172,
            Strings.MID_173,
            Strings.MID_174,
            Strings.MID_175,
            Strings.MID_176,
            Strings.MID_177,
            Strings.MID_178,
            Strings.MID_179,
            Strings.MID_180,
            Strings.MID_181,
            Strings.MID_182,
            Strings.MID_183,
            Strings.MID_184,
            Strings.MID_185,
            Strings.MID_186,
            Strings.MID_187,
            Strings.MID_188,
            Strings.MID_189,
            Strings.MID_190,
            Strings.MID_191,
            Strings.MID_192,
            Strings.MID_193,
            Strings.MID_194,
            Strings.MID_195,
            Strings.MID_196,
            Strings.MID_197,
            Strings.MID_198,
            Strings.MID_199,
            Strings.MID_200,
            Strings.MID_201,
            Strings.MID_202,
            Strings.MID_203,
            Strings.MID_204,
            Strings.MID_205,
            Strings.MID_206,
            Strings.MID_207,
            Strings.MID_208,
            Strings.MID_209,
            Strings.MID_210,
            Strings.MID_211,
            Strings.MID_212,
            Strings.MID_213,
            Strings.MID_214,
            Strings.MID_215,
            Strings.MID_216,
            Strings.MID_217,
            Strings.MID_218,
            Strings.MID_219,
            Strings.MID_220,
            Strings.MID_221,
            Strings.MID_222,
            Strings.MID_223,
            Strings.MID_224,
            Strings.MID_225,
            Strings.MID_226,
            Strings.MID_227,
            Strings.MID_228,
            Strings.MID_229,
            Strings.MID_230,
            Strings.MID_231,
            Strings.MID_232,
            Strings.MID_233,
            Strings.MID_234,
            Strings.MID_235,
            Strings.MID_236,
            Strings.MID_237,
            Strings.MID_238,
            Strings.MID_239,
            Strings.MID_240,
            Strings.MID_241,
            Strings.MID_242,
            Strings.MID_243,
            Strings.MID_244,
            Strings.MID_245,
            Strings.MID_246,
            Strings.MID_247,
            Strings.MID_248,
            Strings.MID_249,
            Strings.MID_250
        };
    }
}
