/*
 * Static helpers that trace wireframe shapes with Debug.DrawLine. Each curve is built by stepping
 * an angle through SectionsCount equal slices. Each step turns a base direction with
 * Quaternion.AngleAxis, scales it by the radius and offsets it from the center. Every method
 * carries [Conditional("UNITY_EDITOR")], so the compiler removes calls to it, including their
 * argument expressions, unless that symbol is defined.
 */
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class DebugDrawUtils
{
    /// <summary>
    /// Number of straight segments that approximate a full circle or arc.
    /// </summary>
    private const int SectionsCount = 32;

    [Conditional("UNITY_EDITOR")]
    public static void DrawSector( Vector3 center, float radius, float sector, Quaternion rot, Color col )
    {
        //draw sector
        for( int i = 0; i < SectionsCount; i++ )
        {
            // sector is given in degrees, and dividing by Rad2Deg turns it into radians. Each step
            // covers 1/32 of it, so sector = 90 gives 2.8125-degree steps.
            float a1 = i * ( sector / Mathf.Rad2Deg ) / SectionsCount;
            float a2 = ( i + 1 ) * ( sector / Mathf.Rad2Deg )  / SectionsCount;

            // Converting back to degrees and subtracting half the sector centres the arc on rot *
            // forward, turning about rot * up. With sector = 90 the segments run from -45 to +45
            // degrees.
            Vector3 dir1 = Quaternion.AngleAxis( a1 * Mathf.Rad2Deg - sector / 2, rot * Vector3.up ) * rot * Vector3.forward;
            Vector3 dir2 = Quaternion.AngleAxis( a2 * Mathf.Rad2Deg - sector / 2, rot * Vector3.up ) * rot * Vector3.forward;
            Vector3 p1 = center + dir1 * radius;
            Vector3 p2 = center + dir2 * radius;

            Debug.DrawLine( p1, p2, col );
        }

        // The edge directions at -sector/2 and +sector/2 match the first and last arc points, so
        // the two radius lines close the wedge.
        float side1 = - ( sector / 2 ) / Mathf.Rad2Deg;
        float side2 = ( sector / 2 ) / Mathf.Rad2Deg;
        Vector3 sideDir1 = Quaternion.AngleAxis( side1 * Mathf.Rad2Deg, rot * Vector3.up ) * rot * Vector3.forward;
        Vector3 sideDir2 = Quaternion.AngleAxis( side2 * Mathf.Rad2Deg, rot * Vector3.up ) * rot * Vector3.forward;
        Vector3 sideP1 = center + sideDir1 * radius;
        Vector3 sideP2 = center + sideDir2 * radius;

        Debug.DrawLine( center, sideP1, col );
        Debug.DrawLine( center, sideP2, col );
    }

    [Conditional("UNITY_EDITOR")]
    public static void DrawCylinder( Vector3 center, float radius, float dy, Quaternion rot, Color col )
    {
        // dy is a half-height: the two cap centres lie dy above and below center along the rotated
        // up axis, 2 * dy apart.
        Vector3 topCenter = center + rot * Vector3.up * dy;
        Vector3 bottomCenter = center - rot * Vector3.up * dy;
        for( int i = 0; i < SectionsCount; i++ )
        {
            // A full turn is split into 32 slices of 2π/32 radians, measured from rot * right
            // around rot * up.
            float a1 = i * 2 * Mathf.PI / SectionsCount;
            float a2 = ( i + 1 ) * 2 * Mathf.PI  / SectionsCount;

            Vector3 dir1 = Quaternion.AngleAxis( a1 * Mathf.Rad2Deg, rot * Vector3.up ) * rot * Vector3.right;
            Vector3 dir2 = Quaternion.AngleAxis( a2 * Mathf.Rad2Deg, rot * Vector3.up ) * rot * Vector3.right;
            Vector3 p1 = topCenter + dir1 * radius;
            Vector3 p2 = topCenter + dir2 * radius;
            Vector3 p1bottom = bottomCenter + dir1 * radius;
            Vector3 p2bottom = bottomCenter + dir2 * radius;
        }
    }

    [Conditional("UNITY_EDITOR")]
    public static void DrawSphere( Vector3 center, float radius, Color col )
    {
        // bottom and upper sections
        for( int i = 0; i < SectionsCount; i++ )
        {
            // Longitude of the current meridian: 32 meridians 11.25 degrees apart around world Y.
            // The sphere takes no rotation.
            float alpha0 = i * 2 * Mathf.PI / SectionsCount;
            for( int j = 0; j < SectionsCount / 2; j++ )
            {
                // Latitude covers half a turn in 16 slices, so each meridian runs from the top
                // pole (beta 0) to the bottom pole (beta π).
                float beta1 = j * Mathf.PI / ( SectionsCount / 2.0f );
                float beta2 = ( j + 1 ) * Mathf.PI / ( SectionsCount / 2.0f );
                
                // Tilting Vector3.up about X by beta gives a point on the meridian in the YZ
                // plane. The rotation about Y then swings it to longitude alpha0.
                Vector3 dir1 = Quaternion.AngleAxis( beta1 * Mathf.Rad2Deg, Vector3.right ) * Vector3.up;
                Vector3 dir2 = Quaternion.AngleAxis( beta2 * Mathf.Rad2Deg, Vector3.right ) * Vector3.up;

                //horizontal rotation
                dir1 = Quaternion.AngleAxis( alpha0 * Mathf.Rad2Deg, Vector3.up ) * dir1;
                dir2 = Quaternion.AngleAxis( alpha0 * Mathf.Rad2Deg, Vector3.up ) * dir2;

                Vector3 p1 = center + dir1 * radius;
                Vector3 p2 = center + dir2 * radius;

				Debug.DrawLine( p1, p2, col );
            }
        }

        // middle section
        for( int i = 1; i < SectionsCount / 2.0f - 1; i++ )
        {
            // Rings are drawn for i = 1 to 14 (i < 15), at beta 11.25 to 157.5 degrees. The poles
            // are single points and get no ring.
            float beta0 = i * Mathf.PI / ( SectionsCount / 2.0f );
            
            for( int j = 0; j < SectionsCount; j++ )
            {
                float alpha1 = j * 2 * Mathf.PI / SectionsCount;
                float alpha2 = ( j + 1 ) * 2 * Mathf.PI  / SectionsCount;

                // Both endpoints share one latitude and differ only in longitude (alpha1 versus
                // alpha2), so each pass draws one chord of the ring.
                Vector3 dir1 = Quaternion.AngleAxis( beta0 * Mathf.Rad2Deg, Vector3.right ) * Vector3.up;
                Vector3 dir2 = Quaternion.AngleAxis( beta0 * Mathf.Rad2Deg, Vector3.right ) * Vector3.up;

                //horizontal rotation
                dir1 = Quaternion.AngleAxis( alpha1 * Mathf.Rad2Deg, Vector3.up ) * dir1;
                dir2 = Quaternion.AngleAxis( alpha2 * Mathf.Rad2Deg, Vector3.up ) * dir2;

                Vector3 p1 = center + dir1 * radius;
                Vector3 p2 = center + dir2 * radius;

				Debug.DrawLine( p1, p2, col );
            }
        }
    }

    [Conditional("UNITY_EDITOR")]
    public static void DrawBox(Vector3 center, float dx, float dy, float dz, Quaternion rot, Color col, float time = 1.0f)
    {
        // dx, dy and dz are half-extents along the rotated right, up and forward axes. In the
        // corner index, bit 4 selects bottom, bit 2 back and bit 1 left, so points[0] is
        // top-front-right and points[7] is bottom-back-left.
        Vector3[] points = new Vector3[8];
        points[0] = center + rot * Vector3.up * dy + rot * Vector3.forward * dz + rot * Vector3.right * dx;
        points[1] = center + rot * Vector3.up * dy + rot * Vector3.forward * dz - rot * Vector3.right * dx;
        points[2] = center + rot * Vector3.up * dy - rot * Vector3.forward * dz + rot * Vector3.right * dx;
        points[3] = center + rot * Vector3.up * dy - rot * Vector3.forward * dz - rot * Vector3.right * dx;
        points[4] = center - rot * Vector3.up * dy + rot * Vector3.forward * dz + rot * Vector3.right * dx;
        points[5] = center - rot * Vector3.up * dy + rot * Vector3.forward * dz - rot * Vector3.right * dx;
        points[6] = center - rot * Vector3.up * dy - rot * Vector3.forward * dz + rot * Vector3.right * dx;
        points[7] = center - rot * Vector3.up * dy - rot * Vector3.forward * dz - rot * Vector3.right * dx;
    }
}
