/*
 * Bends UI text along a circle of the given radius. Each glyph quad is translated so its centre is
 * at the origin, rotated to be tangent to the circle, and moved onto the arc. The quad's
 * horizontal position sets its angle, scaled by spaceCoff.
 */
using UnityEngine;
using UnityEngine.UI;

public class CircleText : BaseMeshEffect
{
    public int radius = 100;
    public float spaceCoff = 1f;

    public override void ModifyMesh(VertexHelper vh)
    {
        // A radius of 0 would divide by zero in the angle below.
        if (!IsActive() || radius == 0)
        {
            return;
        }
        UIVertex vert = new UIVertex();
        UIVertex vert1 = new UIVertex();
        UIVertex vert2 = new UIVertex();
        UIVertex vert3 = new UIVertex();

        // Assumes four vertices per glyph quad; leftover vertices beyond a multiple of four are
        // not touched.
        for (int i = 0; i < vh.currentVertCount / 4; i++)
        {
            vh.PopulateUIVertex(ref vert, i * 4);
            vh.PopulateUIVertex(ref vert1, i * 4 + 1);
            vh.PopulateUIVertex(ref vert2, i * 4 + 2);
            vh.PopulateUIVertex(ref vert3, i * 4 + 3);

            // Quad centre taken as the midpoint of corners 0 and 2; m shifts the quad so that
            // centre sits at the origin.
            Vector3 v = Vector3.Lerp(vert.position, vert2.position, 0.5f);
            Matrix4x4 m = Matrix4x4.TRS(v * -1, Quaternion.identity, Vector3.one);
            // x = 0 maps to the top of the circle (PI/2), and larger x moves clockwise. For
            // example, radius 100, spaceCoff 1 and x = 50 give PI/2 − 0.5 radians.
            float angle = (Mathf.PI / 2 - v.x * spaceCoff / radius);

            Vector3 vl = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0) * radius;
            // Rotates by the angle minus 90 degrees, so a glyph at the top stays upright and
            // others follow the tangent.
            Quaternion q = Quaternion.Euler(0, 0, angle * 180 / Mathf.PI - 90);
            Matrix4x4 m2 = Matrix4x4.TRS(Vector3.zero, q, Vector3.one);
            Matrix4x4 m3 = Matrix4x4.TRS(vl, Quaternion.identity, Vector3.one) * m2 * m;

            vert.position = m3.MultiplyPoint(vert.position);
            vert1.position = m3.MultiplyPoint(vert1.position);
            vert2.position = m3.MultiplyPoint(vert2.position);
            vert3.position = m3.MultiplyPoint(vert3.position);

            // Subtracting radius puts the top of the circle at the line's baseline. Adding v.y
            // restores the glyph's own vertical offset.
            vert.position.y = vert.position.y - radius + v.y;
            vert1.position.y = vert1.position.y - radius + v.y;
            vert2.position.y = vert2.position.y - radius + v.y;
            vert3.position.y = vert3.position.y - radius + v.y;

            vh.SetUIVertex(vert, i * 4);
            vh.SetUIVertex(vert1, i * 4 + 1);
            vh.SetUIVertex(vert2, i * 4 + 2);
            vh.SetUIVertex(vert3, i * 4 + 3);
        }
    }
}
