// net48 bridges for the .NET Core APIs the files call and that neither PolySharp nor Polyfill supplies (GUIDE, Build decisions).
namespace System
{
    /// <summary>
    /// Each call widens to double, uses Math, and casts the result back to float.
    /// </summary>
    internal static class MathF
    {
        public const float PI = (float)Math.PI;
        public static float Abs(float x) => Math.Abs(x);
        public static float Acos(float x) => (float)Math.Acos(x);
        public static float Asin(float x) => (float)Math.Asin(x);
        public static float Cos(float x) => (float)Math.Cos(x);
        public static float Max(float x, float y) => Math.Max(x, y);
        public static float Min(float x, float y) => Math.Min(x, y);
        public static float Sqrt(float x) => (float)Math.Sqrt(x);
    }

    internal static class Net48Bridges
    {
        /// <summary>
        /// C# 14 extension blocks add a static IsFinite to float and double, so net48 code can call
        /// float.IsFinite as on .NET Core.
        /// </summary>
        extension(float)
        {
            public static bool IsFinite(float f) => !float.IsNaN(f) && !float.IsInfinity(f);
        }

        extension(double)
        {
            public static bool IsFinite(double d) => !double.IsNaN(d) && !double.IsInfinity(d);
        }

        extension(string s)
        {
            public string Replace(string oldValue, string newValue, StringComparison comparison)
            {
                var result = new Text.StringBuilder();
                int start = 0, index;
                while (oldValue.Length > 0 && (index = s.IndexOf(oldValue, start, comparison)) >= 0)
                {
                    // Example: "aXbx".Replace("x", "-", OrdinalIgnoreCase) gives "a-b-".
                    result.Append(s, start, index - start).Append(newValue);
                    // The search resumes after the match, so text that newValue brings in is never
                    // matched again.
                    start = index + oldValue.Length;
                }
                return result.Append(s, start, s.Length - start).ToString();
            }
        }

        // On net48 a nint (ImageImporter's resPtr) does not show IntPtr's own ToPointer; this one serves it.
        extension(IntPtr p)
        {
            public unsafe void* ToPointer() => (void*)p;
        }
    }
}
