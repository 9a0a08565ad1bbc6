/*
 * Draws a ribbon trail behind the moving transform as an NGUI sprite. Update ages stored
 * world-space points, drops expired ones from the front, and appends the current position once it
 * has moved StripSensitivity. Each new point gets a straight segment back to its predecessor, and
 * the predecessor's own segment is then resampled as a Hermite curve, with more samples at sharper
 * turns. OnFill walks these samples in order, emitting one quad per step with V running along the
 * trail.
 */
using System.Collections.Generic;
using UnityEngine;
 
[AddComponentMenu("NGUI/UI/Sprite (Strip)")]
[ExecuteInEditMode]
public class UIStripSprite : UISprite
{
    public enum StripUV
    {
        Static,
        Dynamic
    }

    [HideInInspector][SerializeField] StripUV m_strip_uv = StripUV.Static;
    float m_fadeout_time = 0f; // 余韻の時間。StripLife が経過してからのさらに余韻の時間。
    public float StripLife = 2.0f;
    public float StripWidth = 4.0f;
    public float StripSensitivity = 0.1f;
    float m_len_static_uv = 100.0f; // static uv の場合の、UVのループ幅

    public StripUV stripUV {
        get { return m_strip_uv; }
        set { if ( m_strip_uv != value ){ m_strip_uv = value; mChanged = true; } }
    }

    /// <summary>
    /// Sets the V span for Static mode: V reaches max at this distance and stays there. Changing
    /// the value sets mChanged.
    /// </summary>
    public float LenghtStaticUV {
        get { return m_len_static_uv; }
        set { if ( m_len_static_uv != value ) { m_len_static_uv = value; mChanged = true; } }
    }

    // 頂点情報を覚えておく
    class Node
    {
        /// <summary>
        /// LerpPos samples the path from the previous node to this one; the first node can lack it,
        /// so OnFill starts at index 1.
        /// </summary>
        public Vector3 Pos;
        public Vector3 Tangent;
        public float CurLife;
        public Vector3[] LerpPos;
        public Node( Vector3 pos )
        {
            Pos = pos;
            CurLife = 0.0f;
            LerpPos = null;
            Tangent = new Vector3( 0,0,0 );
        }
    }

    List<Node> m_nodes = new List<Node>();

    // 軌跡をリセットする
    public void Reset() { m_nodes.Clear(); }

    // 座標をエルミート曲線で補間する
    // エルミート曲線：任意の点 P0 ～ P1 と P0,P1 における接線の傾きから曲線を算出する手法
    // P0,P1 : 座標
    // dp0,dp1 : 接線
    public static void SplineHermite(Vector3[] ret,Vector3 dp0, Vector3 dp1, Vector3 p0, Vector3 p1 )
    {
        // Needs at least 2 samples, since a length of 1 divides by zero; Update always passes 2 or
        // more. t runs evenly from 0 to 1; with 3 samples the middle one is (p0+p1)/2 +
        // (dp0-dp1)/8.
        float fStep = 1.0f / ( ret.Length - 1 ); // 1個分のステップ量
        float fCurStep = 0.0f;

        for (uint iDiv = 0; iDiv < ret.Length; ++iDiv)
        {
            float fStep2 = Mathf.Pow(fCurStep, 2 );
            float fStep3 = Mathf.Pow(fCurStep, 3 );
            ret[iDiv] = p0 * (2 * fStep3 - 3 * fStep2 + 1) + p1 * (-2 * fStep3 + 3 * fStep2) + dp0 * (fStep3 - 2 * fStep2 + fCurStep) + dp1 * (fStep3 - fStep2);
            fCurStep += fStep;     // ステップ量を加算
        }	
    }


    private void Start()
    {
    }

    private void Update()
    {
        // 期限切れしたものを削除する
        int iDeadNum = 0;
        mChanged = true;
        foreach (var node in m_nodes)
        {
            node.CurLife+= Time.deltaTime;
            if (node.CurLife >= StripLife)
            {
                ++iDeadNum;
            }
        }
        // Nodes age together and are appended in order, so the expired ones are exactly the first
        // iDeadNum.
        if (iDeadNum > 0) { m_nodes.RemoveRange(0, iDeadNum); }

        // 各ポイントを覚えておく
        if (transform.hasChanged)
        {
            mChanged = true;

            // 前回ポイントSensitivity以内は無視する
            if (m_nodes.Count > 0 && Vector3.Distance(m_nodes[m_nodes.Count - 1].Pos, transform.position) < StripSensitivity) { return; }

            // ポイント追加
            m_nodes.Add(new Node(transform.position));

            Node node = m_nodes[m_nodes.Count - 1];

            // 2 つ以上あれば補間ポイントを追加
            if ( m_nodes.Count >= 2 )
            {
                Node prev_node = m_nodes[m_nodes.Count - 2];
                if (m_nodes.Count >= 3)
                {
                    // 補間ポイント計算
                    Node prev_prev_node = m_nodes[m_nodes.Count - 3];
                    Vector3 incoming = node.Pos - prev_node.Pos;
                    Vector3 outgoing = prev_node.Pos - prev_prev_node.Pos;
                    // The tangent at the middle point is the sum of its two neighbouring segments.
                    prev_node.Tangent = outgoing + incoming;

                    // 前回のポイントから線形補間ポイントを追加
                    float angle = Mathf.Acos( Vector3.Dot(prev_node.Tangent.normalized,prev_prev_node.Tangent.normalized) );
                    // The sample count scales with the turn in radians: a straight line gives 2,
                    // 0.5 rad gives 8 and a right angle gives 25.
                    prev_node.LerpPos = new Vector3[ Mathf.Max((int)(angle*16), 2) ];
                    // Replaces the straight segment prev_node got when it was added.
                    SplineHermite( prev_node.LerpPos, prev_prev_node.Tangent*0.5f, prev_node.Tangent*0.5f, prev_prev_node.Pos, prev_node.Pos );
                }
                else
                {
                    // 一個しかないので、単純に線形補間
                    Vector3 incoming = node.Pos - prev_node.Pos;
                    // With only two points there is nothing to average, so both tangents follow
                    // the one segment.
                    node.Tangent = prev_node.Tangent = incoming;
                }

                // 今回のポイントから前回のポイントを線で引く
                node.LerpPos = new Vector3[2];
                node.LerpPos[0] = prev_node.Pos;
                node.LerpPos[1] = node.Pos;
            }            
        }

        base.Update();
    }

    /// <summary>
    /// Virtual function called by the UIDrawCall for it to fill the buffers.
    /// </summary>

    public override void OnFill (BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
    {
        if ( m_nodes.Count < 2 ){ return; }

        // テクスチャUV
        Vector2 uv_min = new Vector2(mOuterUV.xMin, mOuterUV.yMin);
        Vector2 uv_max = new Vector2(mOuterUV.xMax, mOuterUV.yMax);

        // とりあえずポイント２つで4角形を表示する
        Vector3 tan_prev = m_nodes[0].Pos;
        // tan_cur_up is perpendicular to the first segment in the XY plane and is scaled per axis
        // by lossyScale times StripWidth; the ribbon extends that far to each side.
        Vector3 tan_cur = (m_nodes[1].Pos - m_nodes[0].Pos).normalized; // 今回の方向
        Vector3 tan_cur_up = Vector3.Cross(Vector3.forward, tan_cur).normalized; // 今回の方向に対しての垂直な方向
        tan_cur_up.Scale(transform.lossyScale * StripWidth);

        // 長さを出す
        float len = 0;
        for (int i = 1; i < m_nodes.Count; ++i)
        {
            Node node = m_nodes[i];
            for (int j = 0; j < node.LerpPos.Length - 1; ++j)
            {
                len += Vector3.Distance(node.LerpPos[j + 1], node.LerpPos[j]);
            }
        }
        // Keeps the Dynamic V division finite when all the points coincide.
        len = Mathf.Max(0.1f, len); // ゼロのときはゼロ割りで何か変になるので。
        float cur_len = 0.0f;
 
        // 線分の間を補間
        for (int i = 1; i < m_nodes.Count; ++i)
        {
            Node node = m_nodes[i];

            // fadeout の計算
            float a = 1.0f;
            // a stays 1 while m_fadeout_time is 0; otherwise it is the remaining life divided by
            // that time, floored at 0.
            if (m_fadeout_time != 0.0f) { a = Mathf.Max(0.0f, (StripLife - node.CurLife) / m_fadeout_time); }

            // 線を引く
            for (int j = 1; j < node.LerpPos.Length; ++j)
            {
                Vector3 tan_next = node.LerpPos[j];
                float cur_len2 = Vector3.Distance(tan_prev, tan_next);
                Vector3 tan_next_dir = (tan_next - tan_prev).normalized;
                // The new edge is perpendicular to the average of the incoming and outgoing
                // directions, so neighbouring quads share an edge.
                Vector3 tan_next_up = Vector3.Cross(Vector3.forward, (tan_cur + tan_next_dir).normalized).normalized;
                tan_next_up.Scale(transform.lossyScale * StripWidth);

                // Points are stored in world space, so the corners are converted to local space,
                // in the order prev-down, next-down, next-up, prev-up.
                verts.Add(transform.InverseTransformPoint(tan_prev - tan_cur_up));
                verts.Add(transform.InverseTransformPoint(tan_next - tan_next_up));
                verts.Add(transform.InverseTransformPoint(tan_next + tan_next_up));
                verts.Add(transform.InverseTransformPoint(tan_prev + tan_cur_up));

                if ( m_strip_uv == StripUV.Dynamic )
                {
                    // Sprite と同じように、ストレッチする場合。
                    float uv_prev_y = uv_min.y + ((cur_len+0.0f) / len) * (uv_max.y - uv_min.y);
                    float uv_next_y = uv_min.y + ((cur_len+cur_len2) / len) * (uv_max.y - uv_min.y);
                    uvs.Add(new Vector2(uv_min.x, uv_prev_y));
                    uvs.Add(new Vector2(uv_min.x, uv_next_y));
                    uvs.Add(new Vector2(uv_max.x, uv_next_y));
                    uvs.Add(new Vector2(uv_max.x, uv_prev_y));
                }
                else
                {
                    // static uv UVのテクスチャのスクロール幅が、全体の長さが変わっても一緒
                    float uv_prev_y = uv_min.y + Mathf.Min(1.0f, ((cur_len+0.0f) / m_len_static_uv)) * (uv_max.y - uv_min.y);
                    float uv_next_y = uv_min.y + Mathf.Min(1.0f, ((cur_len+cur_len2) / m_len_static_uv)) * (uv_max.y - uv_min.y);
                    uvs.Add(new Vector2(uv_min.x, uv_prev_y));
                    uvs.Add(new Vector2(uv_min.x, uv_next_y));
                    uvs.Add(new Vector2(uv_max.x, uv_next_y));
                    uvs.Add(new Vector2(uv_max.x, uv_prev_y));
                }

                Color col = color;
                col.a *= mPanel.alpha;
                col.a*= a;
                // The widget colour is multiplied by panel alpha and fade, premultiplied when the
                // atlas expects it, and shared by all four corners.
                Color32 colored = (atlas.premultipliedAlpha ? NGUITools.ApplyPMA(col) : col);
                cols.Add(colored);
                cols.Add(colored);
                cols.Add(colored);
                cols.Add(colored);

                // Carries this step's point, direction and edge forward so the next quad starts
                // where this one ended.
                tan_prev = tan_next;
                tan_cur = tan_next_dir;
                tan_cur_up = tan_next_up;
                cur_len += cur_len2;
            }
        }
    }
}
