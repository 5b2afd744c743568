/*
 * A point with a value X from 0 to 359 and Y from 100 down to -100, mapped onto a pixel area of a
 * given width and height with Y = 100 on the top row. The pixel position is cached by UpdatePath,
 * MoveTo or the pixel constructor and is used by IsVisible for hit testing. Only X, Y and Radius
 * are serialized and compared.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WELLEVIK
{
    [Serializable()]
    public class PointLCH
    {
        /// <summary>
        /// The cached pixel position. It stays 0 until the pixel constructor, UpdatePath or MoveTo
        /// sets it.
        /// </summary>
        [XmlIgnore()]
        private int _Vx, _Vy;
        public int X;
        /// <summary>
        /// Defaults to 30 for points that are deserialized or built from pixels. It plays no part
        /// in IsVisible.
        /// </summary>
        public int Radius = 30;
        public float Y;

        [XmlIgnore()]
        public bool Focused;

        [XmlIgnore()]
        public bool Selected;

        /// <summary>
        /// Needed by XmlSerializer to create points during deserialization.
        /// </summary>
        public PointLCH() { }

        public PointLCH(int x, int y, int width, int height)
        {
            _Vx = x;
            _Vy = y;
            // This maps pixels to values, the reverse of GetX and GetY. For example, with height
            // 201, y = 0 gives 100, y = 100 gives 0 and y = 200 gives -100. A size of 1 or less
            // collapses the value to 0.
            X = (width > 1) ? (int)(Math.Floor(x * 359.0 / (width - 1.0))) : 0;
            Y = (height > 1) ? (y * -200.0f / (height - 1.0f) + 100.0f) : 0;
        }

        public PointLCH(int x, float y, int r)
        {
            X = x;
            Y = y;
            Radius = r;
        }

        #region Public methods

        /// <summary>
        /// Copies only X, Y and Radius. Focused, Selected and the cached pixel position start
        /// fresh, so CreateGraphicsPath must run before hit testing on the copy.
        /// </summary>
        public static List<PointLCH> Clone(List<PointLCH> list)
        {
            List<PointLCH> temp = new List<PointLCH>();
            for (int i = 0; i < list.Count; i++)
            {
                temp.Add(new PointLCH(list[i].X, list[i].Y, list[i].Radius));
            }
            return temp;
        }

        /// <summary>
        /// Must be called after the drawing area changes size, or IsVisible tests against stale
        /// pixel positions.
        /// </summary>
        public static void CreateGraphicsPath(List<PointLCH> list, int width, int height)
        {
            for (int i = 0; i < list.Count; i++)
            {
                list[i].UpdatePath(width, height);
            }
        }

        public void UpdatePath(int width, int height)
        {
            _Vx = GetX(width);
            _Vy = GetY(height);
        }

        public int GetX(int width)
        {
            return (int)Math.Floor(X * (width - 1.0) / 359.0);
        }

        public int GetY(int height)
        {
            // Y = 100 maps to row 0 and Y = -100 maps to row height - 1.
            return (int)Math.Floor((Y - 100.0f) * (height - 1.0) / -200.0);
        }

        public bool IsVisible(int x, int y)
        {
            int dx = _Vx - x;
            int dy = _Vy - y;

            // A hit is any click closer than 8 pixels (squared distance below 64) to the cached
            // position.
            return (dx * dx + dy * dy) < 8 * 8;
        }

        public void MoveTo(int x, float y, int width, int height)
        {
            X = x;
            Y = y;
            _Vx = GetX(width);
            _Vy = GetY(height);
        }

        #endregion

        #region Override methods

        /// <summary>
        /// Compares values only. Selection, focus and the cached pixel position are ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            PointLCH p1 = obj as PointLCH;
            if (p1 == null)
                return false;

            if (X != p1.X)
                return false;

            if (Y != p1.Y)
                return false;

            if (Radius != p1.Radius)
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            // Uses X and Y only, so points that are equal by Equals always get the same hash.
            return (int)(X * 100 + Y * 100.0f);
        }

        #endregion

        #region Public static methods

        /// <summary>
        /// Compares the lists in order and element by element, so the same points in a different
        /// order are not equal.
        /// </summary>
        public static bool Equals(List<PointLCH> p1, List<PointLCH> p2)
        {
            if (p1.Count != p2.Count)
                return false;

            for (int i = 0; i < p1.Count; i++)
            {
                if (!p1[i].Equals(p2[i]))
                    return false;
            }
            return true;
        }

        #endregion
    }
}
