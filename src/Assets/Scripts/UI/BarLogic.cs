/*
 * Draws an entity's bar as two screen sprites, an outer frame and an inner fill, and keeps them
 * over the entity. Create must run first: it builds and registers both sprites with GUISpriteUI,
 * and until then the other methods do nothing or only clear fields. LateUpdate moves both sprites
 * to the entity's screen position each frame. SetValue shrinks the fill to a fraction of its width
 * at creation. OnEnable and OnDisable show and hide the sprites, and OnKilled or Remove unregister
 * them.
 */
using UnityEngine;
using System.Collections;

public class BarLogic : MonoBehaviour
{
    private float barWidth;
    private Rect rectInside;
    private Rect rectOutside;
    private UVRect insideUV;
    private UVRect outsideUV;
    private GUISprite outside = null;
    private GUISprite inside = null;

    private float fullWidth;
    private MapEntity myEntity;

    public Vector2 position;

    protected void Awake()
    {

    }

    protected void Start()
    {
        // Used in LateUpdate to tell whether this entity is the current control target.
        myEntity = (MapEntity)GetComponent(typeof(MapEntity));
    }

    protected void OnEnable()
    {
        if(outside != null)
        {
            GUISpriteUI.instance.showSprite(outside);
            GUISpriteUI.instance.showSprite(inside);
        }
    }

    public void OnKilled()
    {
        if(GUISpriteUI.instance != null)
        {
            GUISpriteUI.instance.removeSprite(inside);
            // Unlike Remove, this also drops both sprites from GUILogic's bar list. Destroy(this)
            // removes only this component, not the GameObject.
            GUILogic.instance.RemoveBar(inside);
            inside = null;
            GUISpriteUI.instance.removeSprite(outside);
            GUILogic.instance.RemoveBar(outside);
            outside = null;
        }

        Destroy(this);
    }

    protected void OnDisable()
    {
        if(GUISpriteUI.instance != null && outside != null)
        {
            GUISpriteUI.instance.hideSprite(outside);
            GUISpriteUI.instance.hideSprite(inside);
        }
    }

    void LateUpdate()
    {
        if(outside == null || inside == null || this == null || outside.hidden)
        {
            return;
        }

        Vector3 pos = Camera.main.WorldToScreenPoint(transform.position);
        Vector2 adjust = new Vector2(Screen.width * GUILogic.instance.enemyBarPosition.x, Screen.height * GUILogic.instance.enemyBarPosition.y);
        // Screen y counts up from the bottom; for a height of 600 and pos.y 450 this gives -150,
        // before the configured offset is added.
        pos.y = -(Screen.height - pos.y) + adjust.y;
        // Shifts left by half the frame width so the bar is centred on the entity.
        pos.x -= outside.width / 2f;

        pos.z = 10f;

        outside.clientTransform.position = pos;

        // The Vector2 offset has z 0, so with the -10 the fill sits at z 0 against 10 for the
        // frame.
        inside.clientTransform.position = pos + (Vector3)GUILogic.instance.enemyInnerBarOffset + new Vector3(0, 0, -10f);

        outside.transform();
        inside.transform();

        // Keeps the target display in step with this bar's position.
        if (ControlLogic.Instance != null && ControlLogic.Instance.currentTarget == myEntity)
            ControlLogic.Instance.UpdateTandDPosition(pos);
    }

    public void Create(UVRect outside, UVRect inside, int outwidth, int outheight, int inwidth, int inheight)
    {
        insideUV = inside;
        outsideUV = outside;

        Vector3 pos = Camera.main.WorldToScreenPoint(transform.position);

        rectOutside = new Rect(pos.x, pos.y, outwidth, outheight);
        rectInside = new Rect(pos.x + GUILogic.instance.enemyInnerBarOffset.x,
                              pos.y + GUILogic.instance.enemyInnerBarOffset.y,
                              inwidth, inheight);

        this.outside = new GUISprite(rectOutside, 10, outsideUV);
        this.inside = new GUISprite(rectInside, 9, insideUV);

        this.inside.myGameObject = this.gameObject;
        this.outside.myGameObject = this.gameObject;

        // Base width for SetValue; for example, 50 here and amount 0.4 gives a fill width of 20.
        fullWidth = rectInside.width;

        GUISpriteUI.instance.addSprite(this.outside);
        GUISpriteUI.instance.addSprite(this.inside);
    }

    public void AddToBars(ArrayList bars)
    {
        bars.Add(inside);
        bars.Add(outside);
    }

    public void Remove()
    {
        GUISpriteUI.instance.removeSprite(inside);
        inside = null;
        GUISpriteUI.instance.removeSprite(outside);
        outside = null;
    }

    public void SetValue(float amount)
    {
        if (inside == null)
            return;
        // Clamped to 0 to 1, so 1.3 fills the full width and -0.2 gives zero width.
        if (amount < 0f)
            amount = 0f;
        if (amount > 1f)
            amount = 1f;

        inside.uvFrame = insideUV;
        inside.setSize(fullWidth * amount, inside.height);
    }
}
