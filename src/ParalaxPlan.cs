/*
 * Scrolls a row of background tiles with parallax behind a camera and recycles tiles from the left
 * end of the row to the right end. Init must run first: it lays the tiles out, sets the tile
 * spacing and places the group at the camera. After that, each MoveBackground call shifts the
 * group, sets its height, and may move one tile to the far end. ActiveBackground tracks which tile
 * is recycled next, and ActiveSprite picks the sprite it gets. Subclasses add decorations through
 * SpawnDecoration.
 */
using UnityEngine;

public class ParalaxPlan : MonoBehaviour 
{
    public float secondPlanParalax = 2f; 
    public float y_max_shift;
    private float SpriteShift;
    private float LeftBound;
    private float ScreenHalfWidth;
    protected int ActiveBackground;
    protected int ActiveSprite;
    private float Overlap = -0.05f;
    public Sprite[] Sprites;
    public Transform BackgroundGroup;
    public float backChangeInteval = 30f;
    public Vector2 Offset = Vector2.zero;
    public Transform[] BacksT;
    public SpriteRenderer[] BacksSR;
    private Vector3 tmpV3 = new Vector3();

    public virtual void Release() {}

    public void Init(Vector2 CamPos, float screen_h_width)
    {
        // The spacing is the first tile's width plus a negative overlap, so neighbouring tiles
        // overlap slightly; a 10-unit sprite gives 9.95. With no renderers, the spacing stays 0.
        if (BacksSR.Length > 0 ) SpriteShift = BacksSR[0].bounds.size.x + Overlap;
        ScreenHalfWidth = screen_h_width;
        ActiveSprite = 0;
        BackgroundGroup.position = new Vector3(CamPos.x + Offset.x, CamPos.y + Offset.y, BackgroundGroup.position.z);
        for (int i = 0; i < BacksT.Length; i++)
        {
            BacksT[i].localPosition = Vector2.right * (i * SpriteShift);
            BacksSR[i].sprite = Sprites[ActiveSprite];            
            SpawnDecoration(i);
        }
        ActiveBackground = 0;
    }

    public void MoveBackground(Vector2 shift, Vector2 CamPos, float max_paralax) 
    {
        tmpV3 = BackgroundGroup.position;
        if (shift.x > 0) tmpV3.x -= shift.x * secondPlanParalax;
        // Height is the camera's y plus Offset.y plus (1 - p/max) * (1 - shift.y) * y_max_shift.
        // For p=2, max=4, shift.y=0 and y_max_shift=3, the group sits 1.5 higher; a plan whose p
        // equals max gets no extra height.
        tmpV3.y = (CamPos.y + Offset.y) + ((1f - (secondPlanParalax / max_paralax)) * (1f - shift.y))*y_max_shift;
        BackgroundGroup.position = tmpV3;
        RepositionBackground(CamPos.x);
    }

    void RepositionBackground(float cam_pos) 
    {
        if (BacksT.Length > 0)
        {
            // A tile counts as off-screen once its x is more than half a tile past the left screen
            // edge.
            LeftBound = cam_pos - ScreenHalfWidth - SpriteShift*0.5f;
            if (BacksT[ActiveBackground].position.x < LeftBound )
            {
                tmpV3 = BacksT[ActiveBackground].localPosition;
                // This moves the tile past the last one by the row's full length; with 3 tiles at
                // 9.95, it moves 29.85. Only one tile is moved per call.
                tmpV3.x += SpriteShift*BacksT.Length;                
                BacksT[ActiveBackground].localPosition = tmpV3;
                BacksSR[ActiveBackground].sprite = Sprites[ActiveSprite];
                SpawnDecoration();
                ActiveBackground = (ActiveBackground + 1) % (BacksT.Length);                
            }
            // A new random sprite is picked when cam_pos is within 0.01 past a positive multiple
            // of the interval. It applies only to tiles recycled after that.
            if(cam_pos % backChangeInteval < 0.01 && cam_pos > 0) SpriteChange();
        }
    }

    public virtual void SpawnDecoration(int background = -1) {}
    void SpriteChange() { ActiveSprite = Random.Range(0, Sprites.Length); }
}
