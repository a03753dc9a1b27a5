using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ear-clipping triangulation of a simple 2D polygon, giving indices into the input points.
/// </summary>
public class Triangulator
{
    private List<Vector2> m_points = new List<Vector2>();

    public Triangulator(Vector2[] points)
    {
        // The points are copied into a new list, so later changes to the caller's array have no
        // effect.
        m_points = new List<Vector2>(points);
    }

    //Triangulate the 2D polygon
    public int[] Triangulate()
    {
        List<int> indices = new List<int>();

        int n = m_points.Count;
        // Fewer than three points give an empty index array.
        if (n < 3)
            return indices.ToArray();

        //create a list of vertex nodes
        int[] V = new int[n];

        // With a negative signed area the vertex order is reversed, so the ear test always works
        // on one winding.
        if (Area() > 0)
        {
            for (int v = 0; v < n; v++)
                V[v] = v;
        }
        else
        {
            for (int v = 0; v < n; v++)
                V[v] = (n - 1) - v;
        }

        int nv = n;

        //guard against looping forever on a degenerate polygon
        int count = 2 * nv;

        // No of triangles formed
        int c = 0;

        // index u, v and w
        int m = nv - 1;

        while (nv > 2)
        {
            // If a full round of passes cuts no ear, the polygon is taken as degenerate and the
            // triangles found so far are returned.
            if (count-- <= 0)
                return indices.ToArray();

            //if we loop, it is obvious that there is no convex polygon
            int u = m;

            if (nv <= u)
                u = 0;

            m = u + 1;

            if (nv <= m)
                m = 0;

            int w = m + 1;

            if (nv <= w)
                w = 0;

            if (Snip(u, m, w, nv, V))
            {
                int a, b, d;
                a = V[u];
                b = V[m];
                d = V[w];
                indices.Add(a);
                indices.Add(b);
                indices.Add(d);
                c++;
                // Drops the ear's middle vertex by shifting the rest of V down one place.
                int s = m;
                for (int t = m + 1; t < nv; t++)
                {
                    V[s] = V[t];
                    s++;
                }

                nv--;

                // The retry budget is reset after each successful cut.
                count = 2 * nv;
            }
        }

        // The index list is reversed to flip triangle winding on output.
        indices.Reverse();
        return indices.ToArray();
    }

    //calculate the Area of the polygon
    private float Area()
    {
        int n = m_points.Count;
        float A = 0.0f;
        int p = n - 1;
        int q = 0;
        while (q < n)
        {
            Vector2 pval = m_points[p];
            Vector2 qval = m_points[q];
            A += pval.x * qval.y - qval.x * pval.y;
            p = q++;
        }
        // Shoelace formula; the sign gives the winding, e.g. the unit square in counter-clockwise
        // order gives +1.
        return (A * 0.5f);
    }

    //Check if the triangle u, v, w is a convex ear that can be cut off
    private bool Snip(int u, int v, int w, int n, int[] V)
    {
        int p;
        Vector2 A = m_points[V[u]];
        Vector2 B = m_points[V[v]];
        Vector2 C = m_points[V[w]];
        // Rejects collinear or reflex corners, whose cross product is at or below Epsilon.
        if (Mathf.Epsilon > (((B.x - A.x) * (C.y - A.y)) - ((B.y - A.y) * (C.x - A.x))))
            return false;

        for (p = 0; p < n; p++)
        {
            if ((p == u) || (p == v) || (p == w))
                continue;

            if (InsideTriangle(A, B, C, m_points[V[p]]))
                return false;
        }
        return true;
    }

    //Check if a point is inside the given triangle with the given vertices
    private bool InsideTriangle(Vector2 A, Vector2 B, Vector2 C, Vector2 P)
    {
        float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
        float cCROSSap, bCROSScp, aCROSSbp;

        ax = C.x - B.x; ay = C.y - B.y;
        bx = A.x - C.x; by = A.y - C.y;
        cx = B.x - A.x; cy = B.y - A.y;
        apx = P.x - A.x; apy = P.y - A.y;
        bpx = P.x - B.x; bpy = P.y - B.y;
        cpx = P.x - C.x; cpy = P.y - C.y;

        aCROSSbp = ax * bpy - ay * bpx;
        cCROSSap = cx * apy - cy * apx;
        bCROSScp = bx * cpy - by * cpx;

        // Points on an edge count as inside, so a vertex touching the ear blocks the cut.
        return ((aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f));
    }
}
