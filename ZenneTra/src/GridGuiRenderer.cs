/*
 * Builds a frame of line images with tick marks around the sizeFitter rectangle. Each run first
 * destroys every existing child, then places four long edge lines from the fitter's world corners,
 * then adds short ticks every 100 units along each of the four edges. Tick spacing is multiplied
 * by the GUI canvas scale factor, so MainManager.instance and its guiCanvas must already exist
 * when BuildGrid runs. Start builds once, and BuildGrid can be called again to rebuild after the
 * fitter changes size.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridGuiRenderer : MonoBehaviour {

    public Sprite longLine;
    public Sprite shortLine;

    public RectTransform sizeFitter;

    void Start () {

        BuildGrid();
	}
	
	public void BuildGrid () {


        // Destroy is deferred to the end of the frame, so childCount stays the same during this
        // loop and every old child is reached; until then the old children exist alongside the new
        // ones.
        for(int i = 0; i < transform.childCount; i++)
        {
            Destroy(transform.GetChild(i).gameObject);
        }

        // Width and height come from the fitter's local rect, while positions below come from
        // world corners; the lengths feed the edge sizes and the tick counts.
        Rect boundaries = new Rect();

        RectTransform _fitter = sizeFitter;
        boundaries.x = _fitter.position.x - _fitter.rect.width * 0.5f;
        boundaries.width = _fitter.rect.width;

        boundaries.y = sizeFitter.position.y - sizeFitter.rect.height * 0.5f;
        boundaries.height = sizeFitter.rect.height;

        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right in that order, and
        // every index below depends on it.
        Vector3[] corners = new Vector3[4];
        sizeFitter.GetWorldCorners(corners);

        // Top edge: placed at the midpoint of the top-left and top-right corners, with the line's
        // default centre pivot.
        RectTransform _rt1 = new GameObject().AddComponent<RectTransform>();
        Image img1 = _rt1.gameObject.AddComponent<Image>();
        _rt1.SetParent(this.transform);
        Utilities.FixUIChildFromPrefabBugg(_rt1);
        img1.sprite = longLine;
        _rt1.position = (new Vector3(corners[1].x, corners[1].y) + new Vector3(corners[2].x, corners[2].y)) / 2;
        // Length is the fitter's width and thickness is the sprite texture's pixel height.
        _rt1.sizeDelta = new Vector2(boundaries.width, longLine.texture.height);

        RectTransform _rt2 = new GameObject().AddComponent<RectTransform>();
        Image img2 = _rt2.gameObject.AddComponent<Image>();
        _rt2.SetParent(this.transform);
        Utilities.FixUIChildFromPrefabBugg(_rt2);
        img2.sprite = longLine;
        _rt2.position = (new Vector3(corners[0].x, corners[0].y) + new Vector3(corners[3].x, corners[3].y)) / 2;
        _rt2.sizeDelta = new Vector2(boundaries.width, longLine.texture.height);

        RectTransform _rt3 = new GameObject().AddComponent<RectTransform>();
        Image img3 = _rt3.gameObject.AddComponent<Image>();
        // Rotated before parenting so the horizontal sprite runs vertically; that is why its
        // sizeDelta x below is the height, not the width.
        _rt3.Rotate(new Vector3(0, 0, 90));
        _rt3.SetParent(this.transform);
        Utilities.FixUIChildFromPrefabBugg(_rt3);
        img3.sprite = longLine;
        // Left edge: midpoint of bottom-left and top-left corners.
        _rt3.position = (new Vector3(corners[0].x, corners[0].y) + new Vector3(corners[1].x, corners[1].y)) / 2;
        _rt3.sizeDelta = new Vector2(boundaries.height, longLine.texture.height);

        RectTransform _rt4 = new GameObject().AddComponent<RectTransform>();
        Image img4 = _rt4.gameObject.AddComponent<Image>();
        // Right edge uses the opposite rotation and the midpoint of top-right and bottom-right.
        _rt4.Rotate(new Vector3(0, 0, -90));
        _rt4.SetParent(this.transform);
        Utilities.FixUIChildFromPrefabBugg(_rt4);
        img4.sprite = longLine;
        _rt4.position = (new Vector3(corners[2].x, corners[2].y) + new Vector3(corners[3].x, corners[3].y)) / 2;
        _rt4.sizeDelta = new Vector2(boundaries.height, longLine.texture.height);

        // Truncating integer count: a width of 950 gives 9 ticks, and any width under 100 gives
        // none.
        int horizontalToBe = (int)((boundaries.width) / 100);

        for (int i = 0; i < horizontalToBe; i++)
        {
            RectTransform _rt = new GameObject().AddComponent<RectTransform>();
            Image img5 = _rt.gameObject.AddComponent<Image>();
            _rt.SetParent(this.transform);
            Utilities.FixUIChildFromPrefabBugg(_rt);
            img5.sprite = shortLine;
            // Zero pivot places the tick's bottom-left at the computed point, so it stands on the
            // bottom edge.
            _rt.pivot = Vector2.zero;
            // Example: scale factor 1.5 and i = 0 put the first tick 150 world units right of the
            // bottom-left corner, less 2.
            _rt.position = new Vector3((i + 1) * 100 * MainManager.instance.guiCanvas.scaleFactor + corners[0].x - 2, corners[0].y);
            _rt.sizeDelta = new Vector2(shortLine.texture.width, shortLine.texture.height);
        }

        for (int i = 0; i < horizontalToBe; i++)
        {
            RectTransform _rt = new GameObject().AddComponent<RectTransform>();
            Image img5 = _rt.gameObject.AddComponent<Image>();
            _rt.SetParent(this.transform);
            Utilities.FixUIChildFromPrefabBugg(_rt);
            img5.sprite = shortLine;
            // Top ticks use the same x positions, rotated 180 degrees with pivot (0,1) so they sit
            // against the top edge at corners[1].y.
            _rt.Rotate(new Vector3(0, 0, 180));
            _rt.pivot = new Vector2(0, 1);
            _rt.position = new Vector3((i + 1) * 100 * MainManager.instance.guiCanvas.scaleFactor + corners[0].x - 2, corners[1].y);
            _rt.sizeDelta = new Vector2(shortLine.texture.width, shortLine.texture.height);
        }

        // Same truncation as horizontalToBe, applied to the height.
        int verticalToBe = (int)((boundaries.height) / 100);

        for (int i = 0; i < verticalToBe; i++)
        {
            RectTransform _rt = new GameObject().AddComponent<RectTransform>();
            Image img5 = _rt.gameObject.AddComponent<Image>();
            _rt.SetParent(this.transform);
            Utilities.FixUIChildFromPrefabBugg(_rt);
            img5.sprite = shortLine;
            _rt.Rotate(new Vector3(0, 0, 90));
            _rt.pivot = new Vector2(0, 1);
            // Left ticks step downward from the top-left corner by 100 times the scale factor per
            // index.
            _rt.position = new Vector3(corners[1].x, -(i + 1) * 100 * MainManager.instance.guiCanvas.scaleFactor + corners[1].y - 1);
            _rt.sizeDelta = new Vector2(shortLine.texture.width, shortLine.texture.height);
        }

        for (int i = 0; i < verticalToBe; i++)
        {
            RectTransform _rt = new GameObject().AddComponent<RectTransform>();
            Image img5 = _rt.gameObject.AddComponent<Image>();
            _rt.SetParent(this.transform);
            Utilities.FixUIChildFromPrefabBugg(_rt);
            img5.sprite = shortLine;
            _rt.Rotate(new Vector3(0, 0, -90));
            _rt.pivot = new Vector2(0, 1);
            // Right ticks step down from the top-right corner with the opposite rotation and a +1
            // offset instead of -1.
            _rt.position = new Vector3(corners[2].x, -(i + 1) * 100 * MainManager.instance.guiCanvas.scaleFactor + corners[2].y + 1);
            _rt.sizeDelta = new Vector2(shortLine.texture.width, shortLine.texture.height);
        }
    }
}
