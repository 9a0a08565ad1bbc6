/*
 * Moves a point along a polyline of anchors by a given distance per call. Its position is kept as
 * a segment index plus a distance along that segment. Build copies the anchors and resets to the
 * start, Forward advances across segments, and Current interpolates the point. Forward and Current
 * index into the array, so Build must first succeed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnchorPath
{
    private Vector3[] m_anchors;
    private int m_current_anchor_idx;
    private float m_current_anchor_offset;

    public AnchorPath()
    {
    }

    public bool HasBuild()
    {
        return m_anchors != null;
    }

    public bool HasArrived()
    {
        // This becomes true once the index sits on the last anchor, which Forward sets when it
        // runs past the end.
        return m_anchors != null && m_current_anchor_idx == m_anchors.Length - 1;
    }

    public void Build(Vector3[] anchors)
    {
        // With fewer than two anchors, any earlier path and position stay as they were.
        if (anchors == null || anchors.Length < 2)
        {
            return ;
        }

        m_anchors = new Vector3[anchors.Length];
        anchors.CopyTo(m_anchors, 0);

        m_current_anchor_offset = 0;
        m_current_anchor_idx = 0;

        return ;
    }

    public Vector3 Forward(float distance)
    {
        int anchor_idx = m_current_anchor_idx;
        // Remain is measured from the start of the current segment, so the offset already
        // travelled is added back.
        float remain = distance + m_current_anchor_offset;
        
        while (true)
        {
            // Distance left over past the last anchor is dropped and the point stays on that
            // anchor.
            if (anchor_idx == m_anchors.Length - 1)
            {
                m_current_anchor_offset = 0;
                m_current_anchor_idx = (m_anchors.Length - 1);
                break;
            }

            remain -= Vector3.Distance(m_anchors[anchor_idx], m_anchors[anchor_idx + 1]);
            if (remain < 0)
            {
                // For example, with a segment of length 4, an offset of 1 and a distance of 2,
                // remain becomes 3 - 4 = -1, so the new offset is 4 - 1 = 3.
                m_current_anchor_offset = Vector3.Distance(m_anchors[anchor_idx], m_anchors[anchor_idx + 1]) + remain;
                break;
            }

            m_current_anchor_idx = ++anchor_idx;
        }

        return Current();
    }

    public Vector3 Current()
    {
        if (m_current_anchor_idx == m_anchors.Length - 1)
        {
            return m_anchors[m_current_anchor_idx];
        }

        return Vector3.MoveTowards(m_anchors[m_current_anchor_idx], m_anchors[m_current_anchor_idx + 1], m_current_anchor_offset);
    }
}
