/*
 * Moves a sprite onto a camera's pixel grid only while that camera draws it, and only if the
 * camera carries a PixelPerfectCamera with retroSnap on. OnWillRenderObject saves the real
 * position in actualPosition, snaps the position relative to the camera and writes it to the
 * transform. OnRenderObject then writes the saved position back, so the snap lasts only for that
 * draw.
 */
using UnityEngine;

public class PixelSnap : MonoBehaviour
{
    private Sprite sprite;
    private Vector3 actualPosition;
    /// <summary>
    /// Set when a snap has moved the transform, so OnRenderObject restores actualPosition once and
    /// then does nothing until the next snap.
    /// </summary>
    private bool shouldRestorePosition;

	void Start () {
        SpriteRenderer renderer = GetComponent<SpriteRenderer>();
        if (renderer!=null)
        {
            sprite = renderer.sprite;
        }
        else
        {
            sprite = null;
        }
	}

    void OnWillRenderObject()
    {
        Camera cam = Camera.current;

        // Usually nothing should be rendered during camera postprocessing.
        if ( !cam ) return;

        PixelPerfectCamera pixelPerfectCamera = cam.GetComponent<PixelPerfectCamera>();
        // Cameras without a PixelPerfectCamera, or with retroSnap off, leave the object untouched
        // and nothing needs restoring.
        bool shouldSnap = pixelPerfectCamera == null ? false : pixelPerfectCamera.retroSnap;
        if ( !shouldSnap ) return;

        shouldRestorePosition = true;
        actualPosition = transform.position;

        // Screen pixels per world unit for an orthographic camera: a 360-pixel-high view with
        // orthographicSize 5.625 spans 11.25 units, giving 32.
        float pixelsPerUnit = cam.pixelHeight/(cam.orthographicSize*2f);
        float subPixelSize = 1.0f/pixelsPerUnit;

        // Camera's position in world space.
        Vector2 camSnapOffset = cam.transform.position.xy();

        // Object's position relative to camera's position in world space.
        Vector2 snapOffset = actualPosition.xy()-camSnapOffset;

        // Camera's structural offset from perfectly center subpixel texel.
        Vector2 camPixelOffset = new Vector2(0.0f,0.0f);
        // An odd screen dimension puts the camera centre in the middle of a pixel, so the grid on
        // that axis is shifted by half a pixel.
        camPixelOffset.x = cam.pixelWidth%2==0 ? 0.0f : 0.5f;
        camPixelOffset.y = cam.pixelHeight%2==0 ? 0.0f : 0.5f;

        Vector2 internalSpriteOffset = new Vector2(0.0f,0.0f);
        
        // Pivot offset to ensure proper snapping of sprites w/ odd pixel dimensions.
        Vector2 spritePivotSnapOffset = new Vector2(0.0f,0.0f);

        // Correct internal alignment of odd pixel images
        if ( sprite != null ) {
            // Keeps only the fractional part of the pivot in sprite pixels, e.g. a pivot of (8.5,
            // 4) gives (0.5, 0).
            Vector2 subPixelPivot = sprite.pivot-new Vector2(Mathf.Floor(sprite.pivot.x),Mathf.Floor(sprite.pivot.y));
            
            if ( shouldSnap ) {
                internalSpriteOffset = subPixelPivot;
            } else {
                subPixelPivot *= pixelsPerUnit / sprite.pixelsPerUnit;
                internalSpriteOffset = subPixelPivot - new Vector2 ( Mathf.Floor ( subPixelPivot.x ), Mathf.Floor ( subPixelPivot.y ) );

                spritePivotSnapOffset = subPixelPivot-internalSpriteOffset;
            }
        }

        // Snap to new pixel world coordinates
        if ( shouldSnap ) {
            float unitsPerPixel = pixelPerfectCamera.assetsPixelsPerUnit;
            float invUnitsPerPixel = 1.0f/unitsPerPixel;
            float pixelRatio = pixelsPerUnit/unitsPerPixel;

            // Converts the half-pixel screen offset into asset pixels: with 32 screen pixels and
            // 16 asset pixels per unit the ratio is 2, so 0.5 becomes 0.25.
            camPixelOffset.x /= pixelRatio;
            camPixelOffset.y /= pixelRatio;

            // Removes the camera and pivot offsets, rounds to whole asset pixels, then adds the
            // offsets back; with 16 asset pixels per unit and no offsets, 0.53 units is 8.48
            // pixels, rounds to 8 and returns as 0.5 units.
            snapOffset.x = (Mathf.Round((snapOffset.x)/invUnitsPerPixel-(camPixelOffset.x)-internalSpriteOffset.x)+(camPixelOffset.x)+internalSpriteOffset.x)*invUnitsPerPixel;
            snapOffset.y = (Mathf.Round((snapOffset.y)/invUnitsPerPixel-(camPixelOffset.y)-internalSpriteOffset.y)+(camPixelOffset.y)+internalSpriteOffset.y)*invUnitsPerPixel;
        } else {
            // Snap to old pixel world coordinates
            snapOffset.x = (Mathf.Round(snapOffset.x/subPixelSize-camPixelOffset.x-internalSpriteOffset.x)+camPixelOffset.x+internalSpriteOffset.x+spritePivotSnapOffset.x)*subPixelSize;
            snapOffset.y = (Mathf.Round(snapOffset.y/subPixelSize-camPixelOffset.y-internalSpriteOffset.y)+camPixelOffset.y+internalSpriteOffset.y+spritePivotSnapOffset.y)*subPixelSize;
        }

        // world position.
        snapOffset = snapOffset+camSnapOffset;

        transform.position = new Vector3(snapOffset.x,snapOffset.y,actualPosition.z);
    }

    void OnRenderObject()
    {
        if ( shouldRestorePosition ){
            shouldRestorePosition = false;
            transform.position = actualPosition;
        }
    }
}
