/*
 * Turns touches into per-frame movement and look values held in static fields. A touch beginning
 * on the right half of the screen becomes the look touch, while the move touch is created by
 * StickBegin, called from Stick when a pointer enters the stick graphic. Each Update zeroes the
 * outputs, feeds every touch to the owner with its finger id, and drops owners gone unseen too
 * long. Init must run before Update does anything.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchInput: MonoBehaviour
{
    /// <summary>
    /// These outputs are zeroed each Update and set only by a matching touch that has not ended.
    /// </summary>
    public static float MoveX;
    public static float MoveY;

    public static float SightX;
    public static float SightY;

    public RectTransform Stick;
    public RectTransform StickPoint;

    /// <summary>
    /// Largest knob offset in viewport units; TouchStick divides by it, so movement output stays
    /// within -1 to 1.
    /// </summary>
    [Range(0, 1)]
    public float StickRadius=0.2f;

    public Canvas canvas;

    MyTouch move_actual;
    MyTouch sight_actual;

    /// <summary>
    /// Set in Awake, so the last TouchInput to wake is the one Stick and TouchStick reach.
    /// </summary>
    public static TouchInput instance;

    bool initialized;

    void Awake()
    {
        instance = this;
    }

    public void Init()
    {
        Input.multiTouchEnabled = true;
        // Half the stick width scaled to pixels, padded by 20%: width 200 at scale factor 1 gives
        // 120 pixels.
        var offset = Stick.sizeDelta.x / 2 * canvas.scaleFactor;
        offset *= 1.2f;
        // The stick centre sits that many pixels in from the bottom-left corner, converted to
        // viewport coordinates to serve as anchors.
        var zero_position = (Vector2)Camera.main.ScreenToViewportPoint(new Vector2(offset, offset));
        Stick.anchorMin = Stick.anchorMax = zero_position;

        initialized = true;
    }

    void Update()
    {
        if (!initialized) return;
        MoveY = SightX = SightY = MoveX = 0;
        for (int i = 0; i < Input.touchCount; i++)
        {
            touch(i);
        }
        // change resets the counter and lost raises it, so an owner is dropped on the third
        // straight frame without its finger.
        if(move_actual != null && move_actual.lost())
        {
            move_actual = null;
        }
        if(sight_actual != null && sight_actual.lost())
        {
            sight_actual = null;
        }
    }

    public void StickBegin(int ind)
    {
        if (move_actual == null)
        {
            move_actual = new TouchStick();
            // With no touches, ID keeps 0, so the stick follows whichever touch has fingerId 0.
            if (Input.touchCount > 0)
                move_actual.ID = ind;
        }
    }

    /// <summary>
    /// Drops the move touch and recentres the knob; with no move touch it does nothing.
    /// </summary>
    public void StickAbort()
    {
        if (move_actual != null)
        {
            StickPoint.anchorMin = StickPoint.anchorMax = Vector2.one * 0.5f;
            MoveX = MoveY = 0;
            move_actual = null;
        }
    }

    void touch(int i)
    {
        if (Input.GetTouch(i).phase == TouchPhase.Began)
        {
            // Only the first right-half touch claims the look role; more right-side fingers are
            // ignored while it is held.
            if (Input.GetTouch(i).position.x > Screen.width / 2f && sight_actual == null)
            {
                sight_actual = new TouchCamera();
                sight_actual.ID = Input.GetTouch(i).fingerId;
            }
        }
        // Every phase except Ended, Canceled included, feeds change; only Ended releases the owner
        // here.
        if (Input.GetTouch(i).phase != TouchPhase.Ended)
        {
            if (move_actual != null)
            {
                if (Input.GetTouch(i).fingerId == move_actual.ID)
                {
                    var m = move_actual.change(Input.GetTouch(i).position);
                    MoveX = m.x;
                    MoveY = m.y;
                }
            }
            if (sight_actual != null)
            {
                if (Input.GetTouch(i).fingerId == sight_actual.ID)
                {
                    var m = sight_actual.change(Input.GetTouch(i).position);
                    SightX = m.x;
                    SightY = m.y;
                }
            }
        }
        else
        {
            // Ending the move finger recentres the knob and zeroes movement at once instead of
            // waiting for lost.
            if(move_actual != null)
            {
                if(move_actual.ID == Input.GetTouch(i).fingerId)
                {
                    StickPoint.anchorMin = StickPoint.anchorMax = Vector2.one * 0.5f;
                    MoveX = MoveY = 0;
                    move_actual = null;
                }
            }
            if (sight_actual != null)
            {
                if (Input.GetTouch(i).fingerId == sight_actual.ID)
                {
                    sight_actual.lost();
                    SightX = SightY = 0;
                    sight_actual = null;
                }
            }
        }
    }
}

/// <summary>
/// Base for a tracked finger: ID is the finger followed, and lost counts calls since change last
/// reset empty_frame.
/// </summary>
public class MyTouch
{
    public int ID;
    protected int empty_frame;
    protected int frame_lost = 3;

    public virtual bool lost()
    {
        empty_frame++;
        return empty_frame > frame_lost;
    }

    public virtual Vector2 change(Vector2 position)
    {
        return Vector2.zero;
    }
}


/// <summary>
/// Look touch: returns pixel movement since the previous change call.
/// </summary>
public class TouchCamera : MyTouch
{
    private Vector2 prev_position;
    bool init;

    public override Vector2 change(Vector2 position)
    {
        empty_frame = 0;
        if (!init)
        {
            prev_position = position;
            init = true;
        }
        // The first call gives zero; a squared move under 10, about 3.16 pixels, is treated as
        // zero, though prev_position still advances.
        var dif = position - prev_position;
        if (dif.sqrMagnitude < 10)
            dif = Vector2.zero;
        prev_position = position;
        return dif;
    }
}

public class TouchStick:MyTouch
{
    private Vector2 zero_position;
    bool init;

    /// <summary>
    /// Also recentres the knob at the moment the touch is judged lost.
    /// </summary>
    public override bool lost()
    {
        empty_frame++;
        bool res = empty_frame > frame_lost;
        if (res)
        {
            TouchInput.instance.StickPoint.anchorMin = TouchInput.instance.StickPoint.anchorMax = Vector2.one*0.5f;
        }
        return res;
    }

    public override Vector2 change(Vector2 position)
    {
        empty_frame = 0;
        if (!init)
        {
            // The centre is read on the first change, after Init has placed the stick.
            zero_position = TouchInput.instance.Stick.anchorMin;
            init = true;
        }
        var v_position = (Vector2)Camera.main.ScreenToViewportPoint(position);
        var delta = v_position - zero_position;
        // Offsets are amplified 2.5 times and clamped per axis: with radius 0.2, an offset of 0.05
        // gives 0.125 and output 0.625, and anything past 0.08 saturates at 1.
        delta.x = Mathf.Clamp(delta.x*2.5f, -TouchInput.instance.StickRadius, TouchInput.instance.StickRadius);
        delta.y = Mathf.Clamp(delta.y*2.5f, -TouchInput.instance.StickRadius, TouchInput.instance.StickRadius);
        // The knob anchors sit at the centre plus the clamped delta, so 0.3 to 0.7 with radius
        // 0.2.
        TouchInput.instance.StickPoint.anchorMin = TouchInput.instance.StickPoint.anchorMax = Vector2.one*0.5f + delta;
        return delta / TouchInput.instance.StickRadius;
    }
}
