using System;

namespace PRIRORA.UtilsLib.Maths
{
    public static class ModMathsUtils
    {
        /// <summary>
        /// <paramref name="value"/> modulo <paramref name="modulus"/>, always in [0, modulus) for a
        /// positive modulus (the % operator keeps the sign of the value).
        /// </summary>
        public static double PositiveMod(double value, double modulus)
        {
            double result = value % modulus;
            return result < 0 ? result + modulus : result;
        }
    }
}
