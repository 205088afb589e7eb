/*
 * A head the player drags that records which "Fur"-tagged colliders it touches and measures its
 * own velocity in FixedUpdate. The FollowTransforms positions recorded in Awake are written back
 * every FixedUpdate and LateUpdate, which keeps those transforms fixed in world space while the
 * head moves. StartDestroy puts the head into a timed phase in which it moves with a partner
 * head's velocity. Update ends that phase by removing the head from ClipControl's list and
 * destroying it, once ten seconds pass or the partner stops qualifying. StopDestroy cancels the
 * phase and rebinds the head to a new finger.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ClipHead : MonoBehaviour
{
    public bool IsNSClipHead;
    public bool IsNSLeftClipHead;

    public List<Transform> FollowTransforms;

    public int LinkedTouchId;
    public Rigidbody2D Rigidbody2D;
    /// <summary>
    /// Units per second, derived from the position change between physics steps; a head trailing
    /// this one moves by this value.
    /// </summary>
    public Vector2 Veloctiy;

    private Vector2 _previousPos;

    public BoxCollider2D BoxCollider2D;
    public SpriteRenderer SpriteRenderer;
    public List<Collider2D> EffectiveColliders;

    /// <summary>
    /// Created in Start; collision enter adds an entry and exit removes one, so the same fur can
    /// appear twice.
    /// </summary>
    private List<Transform> _touchingFur;

    public Sprite NSActiveSprite;
    public Sprite NSInactiveSprite;

    public bool StartedDestroy;
    public bool IsNSJoyconPressed
    {
        get
        {
            // IsNSLeftClipHead selects which controller's counter is read.
            return IsNSLeftClipHead ? ClipControl.Instance.LeftJoyconButtonPressedCount > 0 : ClipControl.Instance.RightJoyconButtonPressedCount > 0;
        }
    }

    public bool IsTouchingFur
    {
        get
        {
            // Only non-null entries count, so fur destroyed without an exit event stops counting.
            return _touchingFur != null && _touchingFur.Count(t => t != null)>0;
        }
    }

    private Dictionary<Transform, Vector3> _followMap;

    private ClipHead _dependentCliphead;
    public void OnNSJoyconMoved(Vector3 speed)
    {
        Rigidbody2D.MovePosition(transform.position + speed * Time.deltaTime);
    }
    void Awake()
    {
        Veloctiy = Vector2.zero;
        _previousPos = transform.position;
        _followMap = new Dictionary<Transform, Vector3>();
        // World positions are captured once here, and FixedUpdate and LateUpdate restore them.
        foreach(var tr in FollowTransforms)
        {
            _followMap.Add(tr, tr.position);
        }
    }

    void Start()
    {
        _touchingFur = new List<Transform>();
        _previousPos = transform.position;
    }

    public void StopDestroy(int touchId)
    {
        StartedDestroy = false;
        LinkedTouchId = touchId;
    }

    private float _destroyTimer;
    public void StartDestroy(ClipHead head)
    {
        _dependentCliphead = head;
        StartedDestroy = true;
        // Ten seconds of Update time before the head removes itself.
        _destroyTimer = 10f;
    }
    // Update is called once per frame
    void Update()
    {
        if(StartedDestroy)
        {
            // The phase ends on timeout, or when the partner is gone, has left the fur, or is
            // itself waiting, so heads never trail a head that is also waiting.
            if (_destroyTimer <= 0f || _dependentCliphead == null || !_dependentCliphead.IsTouchingFur || _dependentCliphead.StartedDestroy)
            {
                GameplayManager.Instance.ClipControl.ClipHeads.Remove(this);
                Destroy(gameObject);
            } else
            {
                _destroyTimer -= Time.deltaTime;
            }
        }
    }

    private void SetNSClipActive()
    {
        EffectiveColliders.ForEach(c => c.enabled = true);
        SpriteRenderer.sprite = NSActiveSprite;
        // Active heads get collisions and full opacity; the inactive state below turns the
        // colliders off and drops alpha to 0.25.
        SpriteRenderer.color = new Color(SpriteRenderer.color.r, SpriteRenderer.color.g, SpriteRenderer.color.b, 1f);
    }

    private void SetNSClipInactive()
    {
        EffectiveColliders.ForEach(c => c.enabled = false);
        SpriteRenderer.sprite = NSInactiveSprite;
        SpriteRenderer.color = new Color(SpriteRenderer.color.r, SpriteRenderer.color.g, SpriteRenderer.color.b, 0.25f);
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.tag == "Fur")
        {
            _touchingFur.Add(coll.transform);
        }
    }

    void OnCollisionExit2D(Collision2D coll)
    {
        if (coll.gameObject.tag == "Fur")
        {
            _touchingFur.Remove(coll.transform);
        }
    }

    void LateUpdate()
    {
        foreach (var item in _followMap)
        {
            item.Key.position = item.Value;
        }
    }
    void FixedUpdate()
    {
        foreach (var item in _followMap)
        {
            item.Key.position = item.Value;
        }
        // Guards the division; a move of 0.1 over a delta of 0.02 gives a velocity of 5.
        if (Time.deltaTime!=0f)
        {
            Veloctiy = ((Vector2)transform.position - _previousPos) / Time.deltaTime;
            _previousPos = transform.position;
        }
        if (StartedDestroy && _dependentCliphead!=null && _dependentCliphead.IsTouchingFur && !_dependentCliphead.StartedDestroy)
        {
            // Moves by the partner's velocity so the head keeps its offset from the partner.
            Rigidbody2D.MovePosition((Vector2)transform.position + _dependentCliphead.Veloctiy * Time.deltaTime);
        }
        
    }

}
