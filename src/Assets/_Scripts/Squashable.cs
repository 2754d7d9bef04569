/*
 * Turns a sprite with a box collider into a squashable body made of two thin collider slabs joined
 * by a motorized slider joint. Set, called from Awake, moves the object to the top edge of the
 * original box, creates a child holding the visuals and any existing children, and creates a "Bot"
 * child body at the bottom edge. It then swaps the original collider for a shorter one on the
 * visual child. Each Update compares the current top-to-bottom distance with the first distance it
 * measured and rescales the visual child, shrinking height and widening by the same ratio.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
[RequireComponent(typeof(Rigidbody2D))]
public class Squashable : MonoBehaviour
{
    SliderJoint2D joint;
    Transform topTrans, botTrans;
    float baseDis;
    Vector2 baseSize;

    BoxCollider2D col;

    GameObject spriteObj;

    [Range(0.05f, 0.95f)]
    public float squash = 0.15f;

    public float fuerza = 2.5f;
    public float velocidad = 500;

    void Awake()
    {
        col = GetComponent<BoxCollider2D>();
        Set();

        // Read after Set has moved the original scale onto the visual child, so it is the
        // unsquashed scale.
        baseSize = spriteObj.transform.localScale;
    }

    void Start()
    {
    }

    void Update()
    {
        // Zero means not yet measured; the first Update stores the resting distance between the
        // two bodies.
        if(baseDis == 0f)
        {
            baseDis = Vector3.Distance(topTrans.position, botTrans.position);
        }

        // Ratio of current to resting gap: if a gap of 2 shrinks to 1.5, squashNow is 0.75, height
        // scales by 0.75 and width by 1/0.75 ≈ 1.33.
        float squashNow = Vector3.Distance(topTrans.position, botTrans.position) / baseDis;
        Vector2 newScale = baseSize;
        newScale.x /= squashNow;
        newScale.y *= squashNow;
        spriteObj.transform.localScale = newScale;
    }

    void Set()
    {
        // Top edge centre of the original box in world space: the collider offset and half its
        // height, each scaled by the object's scale along its own axes.
        Vector3 topPos = transform.position + transform.up * col.offset.y * transform.localScale.y + transform.right * col.offset.x * transform.localScale.x + (transform.up * col.size.y * transform.localScale.y) / 2;
        Vector3 botPos = topPos - transform.up * col.size.y * transform.localScale.y;
        Vector3 spritePos = transform.position;

        transform.position = topPos;

        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        if (!rb)
        {
            rb = gameObject.AddComponent<Rigidbody2D>();
        }
        // The body stays kinematic while the hierarchy and joint are being built and is made
        // dynamic again at the end of Set.
        rb.isKinematic = true;

        spriteObj = new GameObject("Squashable Sprite " + transform.name);
        spriteObj.transform.position = spritePos;
        spriteObj.transform.rotation = transform.rotation;
        spriteObj.layer = gameObject.layer;
        spriteObj.transform.localScale = transform.localScale;
        spriteObj.transform.SetParent(transform, true);
        spriteObj.transform.position = spritePos;

        // Children are copied to an array first because reparenting them changes the child indices
        // during the loop.
        Transform[] children = new Transform[transform.childCount];
        for (int i = 0; i < children.Length; i++)
        {
            children[i] = transform.GetChild(i);
        }
        foreach (Transform T in children)
        {
            // Skips the visual child itself, which was just parented here, so it isn't moved under
            // itself.
            if (T != spriteObj.transform)
            {
                T.parent = spriteObj.transform;
            }
        }

        SpriteRenderer squashSprite = GetComponent<SpriteRenderer>();
        if (squashSprite)
        {
            // Copies the renderer settings onto the visual child before removing the original, so
            // the sprite looks the same but now scales independently of the physics bodies.
            SpriteRenderer newSprite = spriteObj.AddComponent<SpriteRenderer>();
            newSprite.sprite = squashSprite.sprite;
            newSprite.color = squashSprite.color;
            newSprite.flipX = squashSprite.flipX;
            newSprite.flipY = squashSprite.flipY;
            newSprite.sharedMaterial = squashSprite.sharedMaterial;
            newSprite.drawMode = squashSprite.drawMode;
            newSprite.sortingLayerID = squashSprite.sortingLayerID;
            newSprite.sortingOrder = squashSprite.sortingOrder;
            newSprite.maskInteraction = squashSprite.maskInteraction;
            newSprite.spriteSortPoint = squashSprite.spriteSortPoint;

            Destroy(squashSprite);
        }

        GameObject topObj = gameObject;
        topObj.name = "Squashable " + transform.name;
        GameObject botObj = new GameObject("Bot");
        botObj.transform.parent = topObj.transform;
        botObj.transform.position = botPos;
        botObj.transform.rotation = transform.rotation;

        BoxCollider2D newCol = topObj.AddComponent<BoxCollider2D>();
        BoxCollider2D BotCol = botObj.AddComponent<BoxCollider2D>();

        // Each slab is (1 - squash)/2 of the original height, in world units because the top's
        // scale is reset to one later: height 2 with squash 0.15 gives slabs of 0.85.
        Vector2 newColSize = new Vector2(col.size.x * transform.localScale.x, (1f - squash) * .5f * col.size.y * transform.localScale.y);
        newCol.size = BotCol.size = newColSize;

        Vector2 newOffset = newCol.offset;
        // The top slab hangs below the top edge and the bottom slab sits above the bottom edge, so
        // both lie inside the original box.
        newOffset.y = -newCol.size.y / 2f;
        newCol.offset = newOffset;
        newOffset.y = BotCol.size.y / 2f;
        BotCol.offset = newOffset;

        Rigidbody2D BotRb = botObj.AddComponent<Rigidbody2D>();
        rb.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
        BotRb.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
        BotRb.mass = rb.mass;


        joint = topObj.AddComponent<SliderJoint2D>();
        JointTranslationLimits2D limits = joint.limits;
        // The upper limit is the full resting distance between top and bottom, so the joint can't
        // stretch the body beyond its original height.
        limits.max = Vector3.Distance(topObj.transform.position, botObj.transform.position);
        joint.limits = limits;
        joint.autoConfigureAngle = false;
        joint.autoConfigureConnectedAnchor = false;

        joint.angle = -90;
        joint.useMotor = true;
        joint.useLimits = true;

        // The motor drives the slider at velocidad with fuerza as its maximum force, which makes
        // the body return from a squash.
        JointMotor2D motor = joint.motor;
        motor.motorSpeed = velocidad;
        motor.maxMotorTorque = fuerza;
        joint.motor = motor;

        joint.connectedBody = BotRb;
        // Lets the two slabs collide with each other through the joint.
        joint.enableCollision = true;

        botObj.layer = gameObject.layer;
        botObj.transform.localScale = Vector3.one;

        topTrans = topObj.transform;
        botTrans = botObj.transform;

        // The visual child gets a collider of (1 - squash) of the original height with the same
        // offset, edge radius and material, and the original collider is removed.
        BoxCollider2D newBCol = spriteObj.AddComponent<BoxCollider2D>();
        Vector2 bsiz = col.size;
        bsiz.y *= 1f - squash;
        newBCol.size = bsiz;
        newBCol.offset = col.offset;
        newBCol.edgeRadius = col.edgeRadius;
        newBCol.sharedMaterial = col.sharedMaterial;
        Destroy(col);

        // The body collider ignores both slabs, so the overlapping colliders don't push against
        // each other.
        Physics2D.IgnoreCollision(newBCol, newCol);
        Physics2D.IgnoreCollision(newBCol, BotCol);

        // The object's scale moves onto the visual child and the object itself is reset to scale
        // one, which the world-unit slab sizes above rely on.
        Vector2 currSet = transform.localScale;
        transform.localScale = Vector3.one;
        spriteObj.transform.localScale = currSet;
        spriteObj.transform.position = spritePos;

        rb.isKinematic = false;
    }
}
