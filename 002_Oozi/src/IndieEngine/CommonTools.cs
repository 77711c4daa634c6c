using System;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace IndieEngine
{
    public static class CommonTools
    {
        public static Random Random = new Random();

        /// <summary>
        /// The unit vector at the given angle in radians (0 = +X, Pi/2 = +Y).
        /// </summary>
        public static Vector2 fromAngle(float angle)
        {
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        /// <summary>
        /// The angle of a vector in radians, as fromAngle measures it.
        /// </summary>
        public static float angleFrom(Vector2 vector)
        {
            return (float)Math.Atan2(vector.Y, vector.X);
        }

        /// <summary>
        /// Turns from one angle towards another the short way round by at most maxStep radians.
        /// </summary>
        public static float blendToAngle(float from, float to, float maxStep)
        {
            float difference = MathHelper.WrapAngle(to - from);
            return Math.Abs(difference) <= maxStep ? to : from + Math.Sign(difference) * maxStep;
        }

        public static bool IsInside(Vector2 point, Vector2 min, Vector2 max)
        {
            return point.X >= min.X && point.X <= max.X && point.Y >= min.Y && point.Y <= max.Y;
        }

        /// <summary>
        /// The last number in a text, e.g. 12 for "challenge12" or 3 for "selected_option_3";
        /// 0 when there is none.
        /// </summary>
        public static int ParseInt(string text)
        {
            Match match = Regex.Match(text, @"\d+", RegexOptions.RightToLeft);
            return match.Success ? int.Parse(match.Value) : 0;
        }

        /// <summary>
        /// Appends seconds as minutes:seconds, e.g. 75 gives "1:15".
        /// </summary>
        public static void AddTimeToString(StringBuilder text, int seconds)
        {
            text.Append(seconds / 60).Append(':');
            if (seconds % 60 < 10)
            {
                text.Append('0');
            }
            text.Append(seconds % 60);
        }
    }

    public static class Extensions
    {
        public static Vector2 toVector2(this Vector3 vector)
        {
            return new Vector2(vector.X, vector.Y);
        }

        public static Vector3 toVector3(this Vector2 vector)
        {
            return new Vector3(vector.X, vector.Y, 0);
        }

        public static Vector3 NormalizedSafeCopy(this Vector3 vector)
        {
            return vector == Vector3.Zero ? Vector3.Zero : Vector3.Normalize(vector);
        }

        public static Vector2 normalizedSafeCopy(this Vector2 vector)
        {
            return vector == Vector2.Zero ? Vector2.Zero : Vector2.Normalize(vector);
        }

        public static Vector3 SetX(this Vector3 vector, float x)
        {
            return new Vector3(x, vector.Y, vector.Z);
        }

        public static Vector2 SetX(this Vector2 vector, float x)
        {
            return new Vector2(x, vector.Y);
        }

        public static Vector3 SetY(this Vector3 vector, float y)
        {
            return new Vector3(vector.X, y, vector.Z);
        }

        /// <summary>
        /// True when every component of a is at least the one of b.
        /// </summary>
        public static bool isGreaterEqual(this Vector3 a, Vector3 b)
        {
            return a.X >= b.X && a.Y >= b.Y && a.Z >= b.Z;
        }

        public static float TotalSecondsF(this TimeSpan timeSpan)
        {
            return (float)timeSpan.TotalSeconds;
        }

        public static float ElapsedSeconds(this GameTime gameTime)
        {
            return (float)gameTime.ElapsedGameTime.TotalSeconds;
        }

        /// <summary>
        /// A number in [0, 1).
        /// </summary>
        public static float randomFloat(this Random random)
        {
            return (float)random.NextDouble();
        }

        /// <summary>
        /// A vector with both components in [-0.5, 0.5).
        /// </summary>
        public static Vector2 randomHalfVector2(this Random random)
        {
            return new Vector2(random.randomFloat() - 0.5f, random.randomFloat() - 0.5f);
        }

        public static Color SetAlpha(this Color color, byte alpha)
        {
            return new Color(color.R, color.G, color.B, alpha);
        }

        public static StringBuilder Concat(this StringBuilder text, int value)
        {
            return text.Append(value);
        }

        public static string f(this string format, params object[] args)
        {
            return string.Format(format, args);
        }

        public static bool EqualsNoCase(this string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The pointer position in window pixels.
        /// </summary>
        public static Vector2 Position(this MouseState mouseState)
        {
            return new Vector2(mouseState.X, mouseState.Y);
        }
    }
}
