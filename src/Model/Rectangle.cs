/*
 * An axis-aligned box held as two mutable corner vectors, min and max, in coordinates where y
 * grows downward, since doHitTest calls the min.y side North. It offers empty, infinite and zero
 * forms, size and centre helpers, and overlap and point tests. For selection frames, doHitTest
 * turns a pointer into an edge, corner, Inside or Outside result, getAnchorPoint gives the fixed
 * point opposite that handle, and resize moves the grabbed sides toward the mouse within bounds,
 * minimum size and aspect ratio. Most operations change this instance in place, so clone first to
 * keep the old box.
 */
using System;
using System.Linq;
using System.Windows;

namespace XSpliteS.Model
{
    public class Rectangle
    {
        private const double Infinity = double.PositiveInfinity;

        /// <summary>
        /// Top-left corner, the side doHitTest treats as north and west.
        /// </summary>
        public Vec2 min;

        /// <summary>
        /// Bottom-right corner; width and height are max minus min and turn negative if max falls
        /// below min.
        /// </summary>
        public Vec2 max;

        public Rectangle(double minX, double minY, double maxX, double maxY)
        {
            this.min = new Vec2(minX, minY);
            this.max = new Vec2(maxX, maxY);
        }

        /// <summary> 
        /// Constructs an empty Rectangle. 
        /// </summary> 
        public static Rectangle createEmpty()
        {
            // Inverted infinities make this the neutral start for union: Math.Min against
            // +infinity and Math.Max against -infinity always take the other box's values.
            return new Rectangle(double.PositiveInfinity, double.PositiveInfinity, double.NegativeInfinity, double.NegativeInfinity);
        }
        /// <summary> 
        /// Constructs an infinite Rectangle. 
        /// </summary> 
        public static Rectangle createInfinity()
        {
            // resize uses this as its default maxBounds, so a null maxBounds imposes no outer
            // limit.
            return new Rectangle(double.NegativeInfinity, double.NegativeInfinity, double.PositiveInfinity, double.PositiveInfinity);
        }
        /// <summary> 
        /// Constructs a zero-sized Rectangle located at the point (0,0). 
        /// </summary> 
        public static Rectangle createZero()
        {
            return new Rectangle(0, 0, 0, 0);
        }
        /// <summary> 
        /// Constructs a Rectangle as defined by x, y, width, height. 
        /// </summary> 
        public Rectangle createSized(double x, double y, double width, double height)
        {
            // Needs an instance although it reads no fields; (10, 20, 30, 40) gives min (10, 20)
            // and max (40, 60).
            return new Rectangle(x, y, x + width, y + height);
        }
        /// <summary>
        /// Returns width of this Rectangle.
        /// </summary>
        public double width()
        {
            // For an empty box this gives negative infinity.
            return max.x - min.x;
        }
        /// <summary>
        /// Returns height of this Rectangle.
        /// </summary>
        public double height()
        {
            return max.y - min.y;
        }
        /// <summary>
        /// Returns position of the centre point of this Rectangle.
        /// </summary>
        public Vec2 centre()
        {
            // Midpoint of the corners; for (0,0)-(100,50) this is (50,25).
            return new Vec2((min.x + max.x) / 2, (min.y + max.y) / 2);
        }
        /// <summary>
        /// Translates this Rectangle to a centre at the Vector2 given by centre.
        /// </summary>
        public void setCentre(Vec2 centre)
        {
            // Both corners then get the same offset, so width and height are kept.
            Vec2 n = Vec2.difference(centre, this.centre());
            translate(n);
        }
        /// <summary>
        /// Translates this Rectangle by the Vector2 given by offset.
        /// </summary>
        public void translate(Vec2 offset)
        {
            this.min.add(offset);
            this.max.add(offset);
        }
        /// <summary> 
        /// Clones a Rectangle.
        /// </summary> 
        /// <returns>Clone Of Rectangle.</returns>
        public Rectangle clone()
        {
            // Builds new corner vectors from the coordinates, so moving the clone does not move
            // this box.
            return new Rectangle(min.x, min.y, max.x, max.y);
        }
        /// <summary>
        /// 检查两个方框是否有重叠
        /// </summary>
        public bool diff(Rectangle rect1)
        {
            // Boxes whose areas overlap, however little, give true at once. Otherwise a 99 by 99
            // grid of points inside rect1, at 1% to 99% of its width and height, is tested: the
            // result is true as soon as one point lies within this rectangle, with 0.01 tolerance.
            if (rect1.min.x < max.x && rect1.max.x > min.x && rect1.min.y < max.y && rect1.max.y > min.y)
            {
                return true;
            }
            // Reached when the boxes only touch along an edge or when one has zero or negative
            // size. With equal vertical spans and this box starting at x 10, a rect1 from 9.5 to
            // 10 has its 99% sample at 9.995, within tolerance, so the result is true. A rect1
            // from 5 to 10 reaches only 9.95 and returns false.
            double w1 = rect1.width();
            double h1 = rect1.height();
            double x0 = rect1.min.x;
            double y0 = rect1.min.y;

            for (int x = 1; x < 100; x++)
            {
                for (int y = 1; y < 100; y++)
                {
                    Vec2 vt = new Vec2(x0 + x * w1 / 100.0, y0 + y * h1 / 100.0);
                    if (this.containsPoint(vt, 0.01))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Grows this Rectangle so that it also covers the Rectangle given by other.
        /// </summary>
        public Rectangle union(Rectangle other)
        {
            // Changes and returns this box. Union with an empty box leaves it unchanged, because
            // the infinities never win Math.Min or Math.Max.
            this.min.x = Math.Min(this.min.x, other.min.x);
            this.min.y = Math.Min(this.min.y, other.min.y);
            this.max.x = Math.Max(this.max.x, other.max.x);
            this.max.y = Math.Max(this.max.y, other.max.y);
            return this;
        }
        /// <summary> 
        /// Expands this Rectangle in both directions by the given units.
        /// </summary> 
        /// <remarks>Expanding the Rectangle with -1 would decrease both the height and width by 2 (1 from each side).</remarks> 
        public Rectangle expand(double units)
        {
            // Changes and returns this box, so calls can be chained.
            this.min.x -= units;
            this.min.y -= units;
            this.max.x += units;
            this.max.y += units;
            return this;
        }
        /// <summary>
        /// 检查这个方框是否为空的
        /// </summary>
        public bool isEmpty()
        {
            // Only the exact createEmpty state counts. A finite box with max below min, or with
            // zero size, reports false.
            return this.min.x == double.PositiveInfinity && this.min.y == double.PositiveInfinity && this.max.x == double.NegativeInfinity && this.max.y == double.NegativeInfinity;
        }
        public bool isZero() {
            // Matches only when all four coordinates are zero, so a zero-size box at any other
            // point reports false.
            return min.x == 0 && min.y == 0 && max.x == 0 && max.y == 0;
        }
        /// <summary>
        /// Edges count as inside, and tolerance widens every side. With tolerance 0.01, a point
        /// 0.01 past max.x still passes.
        /// </summary>
        public bool containsPoint(Vec2 point, double tolerance = 0)
        {
            if (point.x < this.min.x - tolerance)
            {
                return false;
            }
            if (point.x > this.max.x + tolerance)
            {
                return false;
            }
            if (point.y < this.min.y - tolerance)
            {
                return false;
            }
            if (point.y > this.max.y + tolerance)
            {
                return false;
            }
            return true;
        }

        #region 选择框的一些变化

        /// <summary>
        /// Points farther than the tolerance beyond any side are Outside. Otherwise a band of the
        /// tolerance on each side of an edge counts as that edge, and overlapping bands give the
        /// corner results. Left is checked before right and down before up, which decides boxes
        /// narrower than two tolerances. For (0,0)-(100,50) with tolerance 5, point (98,2) gives
        /// NorthEast and (50,25) gives Inside.
        /// </summary>
        public HitResult doHitTest(double x, double y, double toleranceX, double toleranceY)
        {
            bool rightside = false;
            bool leftside = false;
            bool upside = false;
            bool downside = false;
            if (x < min.x - toleranceX)
            {
                return HitResult.Outside;
            }
            if (x > max.x + toleranceX)
            {
                return HitResult.Outside;
            }
            if (y < min.y - toleranceY)
            {
                return HitResult.Outside;
            }
            if (y > max.y + toleranceY)
            {
                return HitResult.Outside;
            }

            leftside = x <= min.x + toleranceX;
            rightside = x >= max.x - toleranceX;
            upside = y <= min.y + toleranceY;
            downside = y >= max.y - toleranceY;

            if (leftside)
            {
                if (downside) return HitResult.SouthWest;
                if (upside) return HitResult.NorthWest;
                return HitResult.West;
            }
            if (rightside)
            {
                if (downside) return HitResult.SouthEast;
                if (upside) return HitResult.NorthEast;
                return HitResult.East;
            }
            if (downside) return HitResult.South;
            if (upside) return HitResult.North;
            return HitResult.Inside;
        }
        /// <summary>
        /// Returns the point that stays fixed while the given handle is dragged: the opposite
        /// corner for a corner, the midpoint of the opposite edge for an edge, and the centre for
        /// Inside, Outside or any other value. For example, NorthEast on (0,0)-(100,50) gives
        /// (0,50).
        /// </summary>
        public Vec2 getAnchorPoint(HitResult hitPosition)
        {
            Vec2 p = new Vec2(0, 0);
            switch (hitPosition)
            {
                case HitResult.North:
                    p.x = (min.x + max.x) / 2;
                    p.y = max.y;
                    break;
                case HitResult.NorthEast:
                    p.x = min.x;
                    p.y = max.y;
                    break;
                case HitResult.East:
                    p.x = min.x;
                    p.y = (min.y + max.y) / 2;
                    break;
                case HitResult.SouthEast:
                    p.x = min.x;
                    p.y = min.y;
                    break;
                case HitResult.South:
                    p.x = (min.x + max.x) / 2;
                    p.y = min.y;
                    break;
                case HitResult.SouthWest:
                    p.x = max.x;
                    p.y = min.y;
                    break;
                case HitResult.West:
                    p.x = max.x;
                    p.y = (min.y + max.y) / 2;
                    break;
                case HitResult.NorthWest:
                    p.x = max.x;
                    p.y = max.y;
                    break;
                default:
                    p.x = (min.x + max.x) / 2;
                    p.y = (min.y + max.y) / 2;
                    break;
            }
            return p;
        }
        /// <summary>
        /// First moves the grabbed sides to the mouse, limited by utility.clamp so the box keeps
        /// covering minBounds, stays at least minSize and stays within maxBounds. Then, for a
        /// nonzero aspectRatio taken as width over height, it recomputes the size from the anchor.
        /// Null arguments fall back to empty, infinite and zero, which impose no limit. The anchor
        /// is expected to come from getAnchorPoint for the same direction.
        /// </summary>
        public void resize(HitResult direction, Vec2 anchor, Vec2 mouse, double aspectRatio, Rectangle minBounds, Rectangle maxBounds, Vec2 minSize)
        {
            if (minBounds == null)
            {
                minBounds = createEmpty();
            }
            if (maxBounds == null)
            {
                maxBounds = createInfinity();
            }
            if (minSize == null)
            {
                minSize = new Vec2(0, 0);
            }

            //X CONSTRAINMENT 
            if (direction == HitResult.East || direction == HitResult.NorthEast || direction == HitResult.SouthEast)
            {
                //grab right, extend/shorten to mouse's position 
                this.max.x = utility.clamp(mouse.x, Math.Max(this.min.x + minSize.x, minBounds.max.x), maxBounds.max.x);
            }
            else if (direction == HitResult.West || direction == HitResult.NorthWest || direction == HitResult.SouthWest)
            {
                //grab left, extend/shorten to mouse's position 
                this.min.x = utility.clamp(mouse.x, maxBounds.min.x, Math.Min(this.max.x - minSize.x, minBounds.min.x));
            }

            //Y CONSTRAINMENT 
            if (direction == HitResult.South || direction == HitResult.SouthWest || direction == HitResult.SouthEast)
            {
                //grab the bottom, extend/shorten to mouse's position 
                this.max.y = utility.clamp(mouse.y, Math.Max(this.min.y + minSize.y, minBounds.max.y), maxBounds.max.y);
            }
            else if (direction == HitResult.North || direction == HitResult.NorthWest || direction == HitResult.NorthEast)
            {
                //grab the top, extend/shorten to mouse's position 
                this.min.y = utility.clamp(mouse.y, maxBounds.min.y, Math.Min(this.max.y - minSize.y, minBounds.min.y));
            }

            //ASPECT RATIO CONSTRAINMENT 
            if (Math.Abs(aspectRatio) > 0)
            {
                //at this point, rectangle's height and width are definite. adjust them to fit the mouse. 
                double actualWidth = width();
                // Width and height here already reflect the mouse moves above and serve as the
                // starting point for the ratio fit.
                double actualHeight = height();
                // The box may be no smaller than minBounds or minSize and no larger than maxBounds
                // in each direction.
                double overallMinWidth = Math.Max(minBounds.width(), minSize.x);
                double overallMinHeight = Math.Max(minBounds.height(), minSize.y);
                double overallMaxWidth = maxBounds.width();
                double overallMaxHeight = maxBounds.height();

                //change width and height back-and-forth 
                if (direction == HitResult.North || direction == HitResult.South)
                {
                    // For a top or bottom handle, height drives width. With ratio 2 and height 30,
                    // width becomes 60.
                    actualWidth = utility.clamp(actualHeight * aspectRatio, overallMinWidth, overallMaxWidth);
                    // Recomputing height from the clamped width keeps the ratio exact even when
                    // the width limit was hit.
                    actualHeight = actualWidth / aspectRatio;
                    if (direction == HitResult.North)
                    {
                        // For North the anchor is the bottom edge, so the top is set actualHeight
                        // above it; for South the anchor is the top edge.
                        this.min.y = anchor.y - actualHeight;
                    }
                    else if (direction == HitResult.South)
                    {
                        this.max.y = anchor.y + actualHeight;
                    }

                    //adjust the sides 
                    double centerX = anchor.x;
                    // The box is centred horizontally on the anchor, then shifted. The first clamp
                    // keeps its left edge within maxBounds and left of minBounds' left edge. The
                    // second does the same for the right edge and runs last, so it wins when both
                    // cannot hold.
                    centerX = utility.clamp(centerX, (maxBounds.min.x + actualWidth / 2), (minBounds.min.x + actualWidth / 2));
                    centerX = utility.clamp(centerX, (minBounds.max.x - actualWidth / 2), (maxBounds.max.x - actualWidth / 2));
                    this.min.x = centerX - actualWidth / 2;
                    this.max.x = centerX + actualWidth / 2;
                }
                else if (direction == HitResult.West || direction == HitResult.East)
                {
                    // Mirror for a left or right handle: width drives height. With ratio 2 and
                    // width 60, height becomes 30 and is centred vertically on the anchor.
                    actualHeight = utility.clamp(actualWidth / aspectRatio, overallMinHeight, overallMaxHeight);
                    actualWidth = actualHeight * aspectRatio;
                    if (direction == HitResult.West)
                    {
                        this.min.x = anchor.x - actualWidth;
                    }
                    else if (direction == HitResult.East)
                    {
                        this.max.x = anchor.x + actualWidth;
                    }

                    //adjust the ends 
                    double centerY = anchor.y;
                    centerY = utility.clamp(centerY, (maxBounds.min.y + actualHeight / 2), (minBounds.min.y + actualHeight / 2));
                    centerY = utility.clamp(centerY, (minBounds.max.y - actualHeight / 2), (maxBounds.max.y - actualHeight / 2));
                    this.min.y = centerY - actualHeight / 2;
                    this.max.y = centerY + actualHeight / 2;
            }
            else
            {
                // For corners the box grows away from the fixed opposite corner, so the limits are
                // measured from the anchor. The maximum is the distance to the far side of
                // maxBounds, and the minimum is the distance to the far side of minBounds.
                if (direction == HitResult.NorthWest || direction == HitResult.SouthWest)
                {
                    overallMinWidth = anchor.x - minBounds.min.x;
                    overallMaxWidth = anchor.x - maxBounds.min.x;
                }
                else
                {
                    overallMinWidth = minBounds.max.x - anchor.x;
                    overallMaxWidth = maxBounds.max.x - anchor.x;
                }

                if (direction == HitResult.NorthWest || direction == HitResult.NorthEast)
                {
                    overallMinHeight = anchor.y - minBounds.min.y;
                    overallMaxHeight = anchor.y - maxBounds.min.y;
                }
                else
                {
                    overallMinHeight = minBounds.max.y - anchor.y;
                    overallMaxHeight = maxBounds.max.y - anchor.y;
                }

                // The side too short for the ratio is enlarged to match the other, so a corner
                // drag does not shrink the longer side. With ratio 2, width 50 and height 40, 50
                // is less than 80, so width becomes 80 and height stays 40.
                if (actualWidth < actualHeight * aspectRatio)
                {
                    //Width is guage to height 
                    actualWidth = utility.clamp(actualHeight * aspectRatio, overallMinWidth, overallMaxWidth);
                    actualHeight = actualWidth / aspectRatio;
                }
                else
                {
                    actualHeight = utility.clamp(actualWidth / aspectRatio, overallMinHeight, overallMaxHeight);
                    actualWidth = actualHeight * aspectRatio;
                }

                // Only the grabbed sides are placed from the anchor; the anchored sides keep their
                // positions.
                if (direction == HitResult.NorthWest || direction == HitResult.SouthWest)
                {
                    this.min.x = anchor.x - actualWidth;
                }
                else
                {
                    this.max.x = anchor.x + actualWidth;
                }
                if (direction == HitResult.NorthWest || direction == HitResult.NorthEast)
                {
                    this.min.y = anchor.y - actualHeight;
                }
                else
                {
                    this.max.y = anchor.y + actualHeight;
                }
            }
        }
        }
        #endregion

        public string toString()
        {
            // Joins the string forms of the two Vec2 corners with a comma and a space.
            return this.min + ", " + this.max;
        }
        private Rectangle parse(string str)
        {
            // Expects four comma-separated numbers in the order min x, min y, max x, max y. Fewer
            // than four parts throw an index error.
            string[] arr = str.Split(',');
            return new Rectangle(utility.parseFloat(arr[0]), utility.parseFloat(arr[1]), utility.parseFloat(arr[2]), utility.parseFloat(arr[3]));
        }

    }//end of class
}//end of namespace
