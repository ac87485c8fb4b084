/*
 * A mutable 2-D vector with double components. The instance arithmetic methods change this object
 * and return it so calls can be chained. The static methods build a new Vec2 and leave their
 * arguments unchanged.
 */
using System;

namespace XSpliteS.Model
{
    public class Vec2 {
        public double x;
        public double y;

        public Vec2() {
            x = y = 0d;
        }

        public Vec2(double x, double y) {
            this.x = x;
            this.y = y;
        }
        public Vec2 clone() {
            return new Vec2(this.x, this.y);
        }

        /// <summary>
        /// Axis 0 is x and 1 is y; getValue returns 0 for any other axis and setValue ignores it.
        /// </summary>
        public double getValue(int axis)
        {
            switch (axis)
            {
                case 0:
                    return x;
                case 1:
                    return y;
                default:
                    return 0d;
            }
        }

        public void setValue(int axis, double value)
        {
            switch (axis)
            {
                case 0:
                    x = value;
                    break;
                case 1:
                    y = value;
                    break;
            }
        }

        /// <summary>
        /// Mutates the receiver; use sum or difference, or clone first, when the original must be
        /// kept.
        /// </summary>
        public Vec2 add(Vec2 other) {
            this.x += other.x;
            this.y += other.y;
            return this;
        }

        public Vec2 subtract(Vec2 other) {
            this.x -= other.x;
            this.y -= other.y;
            return this;
        }

        public Vec2 multiply(double scalar) {
            this.x *= scalar;
            this.y *= scalar;
            return this;
        }

        public Vec2 divide(double scalar) {
            this.x /= scalar;
            this.y /= scalar;
            return this;
        }

        public Vec2 abs() {
            this.x = Math.Abs(this.x);
            this.y = Math.Abs(this.y);
            return this;
        }

        /// <summary>
        /// A length under 0.0001 is reported as 1, so dividing by it never divides by zero. As a
        /// result, the distance between coinciding points is 1, not 0.
        /// </summary>
        public double length() {
            double value = Math.Sqrt(this.x * this.x + this.y * this.y);
            if (Math.Abs(value) < 0.0001) {
                return 1;
            }
            return value;
        }

        public string toString()
        {
            return x + ", " + y;
        }

        /// <summary>
        /// Reads "x, y" as written by toString and ignores this instance; input with no comma makes
        /// strs[1] throw IndexOutOfRangeException.
        /// </summary>
        public Vec2 parse(string str)
        {
            String[] strs = str.Split(',');
            double x = UtilityDll.MyDoubleParse(strs[0]);
            double y = UtilityDll.MyDoubleParse(strs[1]);
            return new Vec2(x, y);
        }

        public static Vec2 sum(Vec2 a, Vec2 b) {
            return new Vec2(a.x + b.x, a.y + b.y);
        }

        public static Vec2 difference(Vec2 a, Vec2 b) {
            return new Vec2(a.x - b.x, a.y - b.y);
        }

        public static Vec2 product(Vec2 a, double b) {
            return new Vec2(a.x * b, a.y * b);
        }

        public static Vec2 quotient(Vec2 a, double b) {
            return new Vec2(a.x / b, a.y / b);
        }

        public static double distance(Vec2 a, Vec2 b) {
            return difference(a, b).length();
        }

        /// <summary>
        /// scalar 0 gives a and 1 gives b; a (0, 0), b (10, 20) and 0.25 give (2.5, 5).
        /// </summary>
        public static Vec2 lerp(Vec2 a, Vec2 b, double scalar) {
            return new Vec2(a.x + (b.x - a.x) * scalar, a.y + (b.y - a.y) * scalar);
        }
    }
}
