using System;

namespace pelnovel
{
    public static class Constants
    {
        public const double CS_EPSILON = 0.0001;
        public const double PI = Math.PI;
        public const double RAD_TO_DEG = 180.0 / Math.PI;
        public const double DEG_TO_RAD = Math.PI / 180.0;
        /// <summary>The "unset" mark of plug-in attributes.</summary>
        public const int DEF = int.MinValue;
    }

    /// <summary>Comparisons of doubles within Constants.CS_EPSILON.</summary>
    public static class Compare
    {
        public static bool EQ(double a, double b) => Math.Abs(a - b) < Constants.CS_EPSILON;
        public static bool NE(double a, double b) => !EQ(a, b);
        public static bool GT(double a, double b) => a - b >= Constants.CS_EPSILON;
        public static bool GE(double a, double b) => a - b > -Constants.CS_EPSILON;
        public static bool LT(double a, double b) => b - a >= Constants.CS_EPSILON;
        public static bool LE(double a, double b) => b - a > -Constants.CS_EPSILON;
        public static bool ZR(double a) => EQ(a, 0);
        public static bool NZ(double a) => NE(a, 0);

        public static void Swap<T>(ref T a, ref T b)
        {
            T temp = a;
            a = b;
            b = temp;
        }
    }
}
