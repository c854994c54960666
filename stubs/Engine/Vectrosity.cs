// Stand-in for the Vectrosity line-drawing package: a VectorLine holds its points, width and colour under a GameObject of its name; Draw shows nothing.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType
    {
        Continuous = 0,
        Discrete = 1
    }

    public enum Joins
    {
        Fill = 0,
        Weld = 1,
        None = 2
    }

    public class VectorLine
    {
        private readonly GameObject m_Object;
        private readonly List<Vector2> m_Points;
        private readonly float m_Width;
        private Color m_Color = Color.white;
        private string m_Text;

        private static readonly ConditionalWeakTable<GameObject, VectorLine> s_Lines = new ConditionalWeakTable<GameObject, VectorLine>();

        /// <summary>
        /// The line type and joins are dropped here; Vectrosity uses the line type to read the
        /// points as one connected path or as separate pairs, whereas MakeRect and MakeArc below
        /// always write separate pairs.
        /// </summary>
        public VectorLine(string name, List<Vector2> points, float width, LineType lineType, Joins joins)
        {
            m_Object = new GameObject(name);
            m_Points = points;
            m_Width = width;
            s_Lines.Add(m_Object, this);
        }

        // Host side: what the user sees of a line: the line drawn under a GameObject, its colour, points and text.
        public static VectorLine Of(GameObject go)
        {
            return s_Lines.TryGetValue(go, out VectorLine line) ? line : null;
        }

        public Color color
        {
            get { return m_Color; }
        }

        public List<Vector2> points2
        {
            get { return m_Points; }
        }

        public string text
        {
            get { return m_Text; }
        }

        public VectorLine(string name, List<Vector2> points, float width, LineType lineType) : this(name, points, width, lineType, Joins.None)
        {
        }

        public RectTransform rectTransform
        {
            get { return (RectTransform)m_Object.transform; }
        }

        public void SetCanvas(Canvas canvas)
        {
            if (canvas != null)
            {
                m_Object.transform.SetParent(canvas.transform, false);
            }
        }

        public void SetColor(Color color)
        {
            m_Color = color;
        }

        public void Draw()
        {
        }

        // Discrete segments: four, one per side.
        public void MakeRect(Vector2 bottomLeft, Vector2 topRight)
        {
            Vector2 tl = new Vector2(bottomLeft.x, topRight.y);
            Vector2 br = new Vector2(topRight.x, bottomLeft.y);
            SetSegments(new[] { bottomLeft, br, br, topRight, topRight, tl, tl, bottomLeft });
        }

        public void MakeCircle(Vector2 origin, float radius)
        {
            MakeArc(origin, radius, radius, 0f, 360f);
        }

        public void MakeEllipse(Vector2 origin, float xRadius, float yRadius)
        {
            MakeArc(origin, xRadius, yRadius, 0f, 360f);
        }

        // Angles in degrees, clockwise from up; the capacity of the point list sets the number of points.
        public void MakeArc(Vector2 origin, float xRadius, float yRadius, float startDegrees, float endDegrees)
        {
            int count = Math.Max(2, m_Points.Capacity - m_Points.Capacity % 2);
            int segments = count / 2;
            Vector2[] pts = new Vector2[count];
            for (int i = 0; i < segments; i++)
            {
                pts[2 * i] = ArcPoint(origin, xRadius, yRadius, startDegrees + (endDegrees - startDegrees) * i / segments);
                pts[2 * i + 1] = ArcPoint(origin, xRadius, yRadius, startDegrees + (endDegrees - startDegrees) * (i + 1) / segments);
            }
            SetSegments(pts);
        }

        private static Vector2 ArcPoint(Vector2 origin, float xRadius, float yRadius, float degrees)
        {
            double r = degrees * Math.PI / 180.0;
            return new Vector2(origin.x + (float)Math.Sin(r) * xRadius, origin.y + (float)Math.Cos(r) * yRadius);
        }

        public void MakeText(string text, Vector2 startPos, float size)
        {
            m_Text = text;
            m_Points.Clear();
            m_Points.Add(startPos);
        }

        private void SetSegments(Vector2[] pts)
        {
            m_Points.Clear();
            m_Points.AddRange(pts);
        }
    }
}
