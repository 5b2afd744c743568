/*
 * Stores a point as fractions X and Y of a surface's pixel extent, with Y flipped so the bottom
 * row is 0, and caches its pixel position in Vx and Vy. The pixel constructor and MoveTo convert
 * pixels to fractions, while UpdatePath converts back for a given size. After a resize,
 * UpdateGraphicsPath refreshes every cached position so IsVisible hit tests use current pixels.
 * Only X and Y are serialized to XML.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WELLEVIK {
    [Serializable]
    public class PointC {

        #region Variables
        [XmlIgnore]
        public Int32 Vx;
        [XmlIgnore]
        public Int32 Vy;
        public Single X;
        public Single Y;
        [XmlIgnore]
        public bool Focused;
        [XmlIgnore]
        public bool Selected;
        #endregion

        #region Constructors
        public PointC() { }

        public PointC(int x, int y, int width, int height) {
            Vx = x;
            Vy = y;
            // For example, x=50 with width=101 gives X=0.5. A width of 1 or less yields 0 rather
            // than dividing by zero.
            X = width > 1 ? (float)x / (width - 1) : 0;
            Y = height > 1 ? 1 - (float)y / (height - 1) : 0;
        }

        public PointC(float x, float y) {
            X = x;
            Y = y;
        }
        #endregion

        /// <summary>
        /// Copies only X and Y, so Vx, Vy, Focused and Selected start at defaults and need
        /// UpdatePath before hit testing.
        /// </summary>
        public static List<PointC> Clone(List<PointC> list) {
            List<PointC> final = new List<PointC>();
            for (int i = 0; i < list.Count; i++) {
                final.Add(new PointC(list[i].X, list[i].Y));
            }
            return final;
        }

        public static void UpdateGraphicsPath(List<PointC> list, int width, int height) {
            for (int i = 0; i < list.Count; i++) {
                list[i].UpdatePath(width, height);
            }
        }

        public void UpdatePath(int width, int height) {
            Vx = GetX(width);
            Vy = GetY(height);
        }

        public int GetX(int width) {
            // Floor truncates, so X=0.5 with width=101 gives 50, the inverse of the constructor.
            return (int)Math.Floor((double)X * (width - 1));
        }

        public int GetY(int height) {
            return (int)Math.Floor((1d - Y) * (height - 1));
        }

        public bool IsVisible(int x, int y) {
            int relativeX = Vx - x;
            int relativeY = Vy - y;
            // A squared distance below 64 means the pixel lies within 8 pixels of the cached
            // position.
            return relativeX * relativeX + relativeY * relativeY < 64;
        }

        public void MoveTo(int x, int y, int width, int height) {
            Vx = x;
            Vy = y;
            X = width > 1 ? (float)x / (width - 1) : 0;
            Y = height > 1 ? 1 - (float)y / (height - 1) : 0;
        }

        public override bool Equals(object obj) {
            PointC p = obj as PointC;
            if (p == null) {
                return false;
            }
            if (this.X != p.X) {
                return false;
            }
            if (this.Y != p.Y) {
                return false;
            }
            return true;
        }

        public override int GetHashCode() {
            // Equal X and Y always give equal hashes, which keeps this consistent with Equals.
            return (int)(X * 100 + Y * 100);
        }

        /// <summary>
        /// The comparison is order-sensitive, matching elements by index and using value equality
        /// on X and Y only.
        /// </summary>
        public static bool Equals(List<PointC> p1, List<PointC> p2) {
            if (p1.Count != p2.Count) {
                return false;
            }
            for (int i = 0; i < p1.Count; i++) {
                if (!p1[i].Equals(p2[i])) {
                    return false;
                }
            }
            return true;
        }
    }
}
