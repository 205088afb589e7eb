/*
 * Spawns the heads the player steers and keeps them all in ClipHeads, driving them either from
 * screen touches or from two controllers. In Update, a touch that begins spawns a head. While the
 * finger stays down, the head follows it. When the finger lifts, the head is destroyed, or it is
 * handed to ClipHead.StartDestroy so it trails a nearby head that is touching fur. ShaverMode
 * takes priority and spawns two linked shaver parts; otherwise ToiletMode spawns one pump wired to
 * the AngerLogic given to StartStressed; otherwise plain heads are spawned. A live touch destroys
 * the plain controller heads, and activating a controller destroys the touch heads.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ClipControl : MonoBehaviour
{

    /// <summary>
    /// Checked before ToiletMode everywhere, so if both flags are set the shaver branch runs.
    /// </summary>
    public bool ShaverMode;
    /// <summary>
    /// Turned on by StartStressed and off by EndStressed.
    /// </summary>
    public bool ToiletMode;

    public ClipHead NSLeftHeadPrefab;
    public ClipHead NSRightHeadPrefab;

    public StressPumpParent StressedPumpNSPrefab;
    public ShaverLogic ShaverPart1NSPrefab;
    public ShaverPlug ShaverPart2NSPrefab;

    /// <summary>
    /// Set only in plain mode; while it is non-null, left activation does nothing. Once Destroy has
    /// run, Unity's null comparison treats it as null, so activation works again.
    /// </summary>
    public ClipHead NSLeftHead;
    public ClipHead NSRightHead;

    /// <summary>
    /// ClipHead.IsNSJoyconPressed treats a count above zero as pressed; the release handlers below
    /// only decrement.
    /// </summary>
    public int LeftJoyconButtonPressedCount;
    public int RightJoyconButtonPressedCount;

    /// <summary>
    /// Cleared in every LateUpdate, so a speed set during a frame lasts only for that frame.
    /// </summary>
    public Vector2 NSLeftJoyconSpeed = Vector2.zero;
    public Vector2 NSRightJoyconSpeed = Vector2.zero;

    public StressPumpParent StressedPumpPrefab;
    public ShaverLogic ShaverPart1Prefab;
    public ShaverPlug ShaverPart2Prefab;

    /// <summary>
    /// Part 2's plug is assigned into part 1's ShaverLogic whenever both exist, whichever part
    /// spawned first.
    /// </summary>
    public ShaverLogic _shaverPart1ShaverLogic;
    public ShaverPlug _shaverPart2ShaverPlug;
    /// <summary>
    /// Shared by touch and both controllers, so at most one pump is spawned until it is destroyed.
    /// </summary>
    private StressPumpParent _stressedPump;
    private ClipHead _shaverPart1;
    private ClipHead _shaverPart2;

    /// <summary>
    /// When false, nothing new spawns and touch dragging stops, but lifting a finger still destroys
    /// or hands off its heads.
    /// </summary>
    public bool EnableControl = true;

    public ClipHead ClipHeadPrefab;
    public List<ClipHead> ClipHeads;

    /// <summary>
    /// Fixed spawn points used only for controller spawns; touch spawns use the finger position.
    /// </summary>
    private Vector3 LeftSpawnPosition = new Vector3(-10, -20, 0);
    private Vector3 RightSpawnPosition = new Vector3(10, -20, 0);
    private Vector3 PumpSpawnPosition = new Vector3(0, -50, 0);

    private AngerLogic _angerLogic;

    private static ClipControl _instance;

    /// <summary>
    /// Lazily cached lookup of the scene's ClipControl; stays null if none exists.
    /// </summary>
    public static ClipControl Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<ClipControl>();
            }
            return _instance;
        }
    }

    public void OnNSLeftJoyconButtonReleased()
    {
        LeftJoyconButtonPressedCount--;
    }

    public void OnNSRightJoyconButtonReleased()
    {
        RightJoyconButtonPressedCount--;
    }

    /// <summary>
    /// Runs after every Update, so any code that reads these speeds must do so within the same
    /// frame.
    /// </summary>
    void LateUpdate()
    {
        NSLeftJoyconSpeed = Vector2.zero;
        NSRightJoyconSpeed = Vector2.zero;
    }

    public void NSJoycoinUpdate()
    {

    }

    public void RefreshNSControls(int levelId)
    {

    }

    /// <summary>
    /// levelId is not used; only the two plain controller heads are removed.
    /// </summary>
    public void DisableNSControls(int levelId)
    {
        DestoryAllNSClipHead();
    }

    /// <summary>
    /// Touch heads are cleared first, even when the early return below is taken.
    /// </summary>
    public void OnLeftJoyconActivated()
    {
        DestoryAllTouchClipHead();
        if (NSLeftHead != null)
            return;
        if (EnableControl)
        {
            if (ShaverMode)
            {
                if (_shaverPart1 == null)
                {
                    // ShaverPlug may still be null here; OnRightJoyconActivated or a touch fills
                    // it in later.
                    _shaverPart1ShaverLogic = Instantiate(ShaverPart1NSPrefab, LeftSpawnPosition, Quaternion.identity);
                    _shaverPart1 = _shaverPart1ShaverLogic.gameObject.GetComponent<ClipHead>();
                    _shaverPart1.IsNSLeftClipHead = true;
                    ClipHeads.Add(_shaverPart1);
                    _shaverPart1ShaverLogic.ShaverPlug = _shaverPart2ShaverPlug;
                }
            }
            else if (ToiletMode)
            {
                if (_stressedPump == null)
                {
                    _stressedPump = Instantiate(StressedPumpNSPrefab, PumpSpawnPosition, Quaternion.identity);
                    // Marks which controller's button count this head reads.
                    _stressedPump.gameObject.GetComponent<ClipHead>().IsNSLeftClipHead = true;
                    _stressedPump.StressedPump.AngerLogic = _angerLogic;
                    ClipHeads.Add(_stressedPump.Cliphead);
                }
            }
            else
            {
                ClipHead clipHead = Instantiate(NSLeftHeadPrefab, LeftSpawnPosition, Quaternion.identity);
                clipHead.IsNSLeftClipHead = true;
                // Controller heads are set to a fixed scale of 3, unlike touch heads, whose scale
                // depends on screen size.
                clipHead.transform.localScale = new Vector3(3f, 3f, 3f);
                ClipHeads.Add(clipHead);
                NSLeftHead = clipHead;
            }
        }
        

    }

    public void OnRightJoyconActivated()
    {
        DestoryAllTouchClipHead();
        if (NSRightHead != null)
            return;
        if (EnableControl)
        {
            if (ShaverMode)
            {
                if (_shaverPart2 == null)
                {
                    _shaverPart2ShaverPlug = Instantiate(ShaverPart2NSPrefab, RightSpawnPosition, Quaternion.identity);
                    _shaverPart2 = _shaverPart2ShaverPlug.gameObject.GetComponent<ClipHead>();
                    _shaverPart2.IsNSLeftClipHead = false;
                    ClipHeads.Add(_shaverPart2);
                    // Links the parts when part 1 already exists; in the opposite order the link
                    // was made when part 1 spawned.
                    if (_shaverPart1ShaverLogic != null)
                        _shaverPart1ShaverLogic.ShaverPlug = _shaverPart2ShaverPlug;
                }
            }
            else if (ToiletMode)
            {
                if (_stressedPump == null)
                {
                    _stressedPump = Instantiate(StressedPumpNSPrefab, PumpSpawnPosition, Quaternion.identity);
                    _stressedPump.gameObject.GetComponent<ClipHead>().IsNSLeftClipHead = false;
                    _stressedPump.StressedPump.AngerLogic = _angerLogic;
                    ClipHeads.Add(_stressedPump.Cliphead);
                }
            }
            else
            {
                ClipHead clipHead = Instantiate(NSRightHeadPrefab, RightSpawnPosition, Quaternion.identity);
                clipHead.IsNSLeftClipHead = false;
                clipHead.transform.localScale = new Vector3(3f, 3f, 3f);
                ClipHeads.Add(clipHead);
                NSRightHead = clipHead;
            }
        }
        
    }

    /// <summary>
    /// The references are not cleared; Unity's null check treats them as null once destruction
    /// completes.
    /// </summary>
    public void DestoryAllNSClipHead()
    {
        if (NSLeftHead != null)
        {
            Destroy(NSLeftHead.gameObject);
        }

        if (NSRightHead != null)
        {
            Destroy(NSRightHead.gameObject);
        }
    }

    public void DestoryAllTouchClipHead()
    {
        // Destroyed heads stay in the list and compare equal to null, so they are skipped rather
        // than destroyed twice. Controller heads are kept.
        for (int i = 0; i < ClipHeads.Count; i++)
        {
            // Heads marked IsNSClipHead survive; every other live head is destroyed.
            if (ClipHeads[i] != null && !ClipHeads[i].IsNSClipHead)
                Destroy(ClipHeads[i].gameObject);
        }
        // Afterwards the list holds only non-null heads marked IsNSClipHead.
        ClipHeads.RemoveAll(h => h == null || !h.IsNSClipHead);
    }

    /// <summary>
    /// The stored AngerLogic reaches only pumps spawned from now on; an existing pump keeps the one
    /// it was given.
    /// </summary>
    public void StartStressed(AngerLogic angerLogic)
    {
        _angerLogic = angerLogic;
        ToiletMode = true;
    }

    public void EndStressed()
    {
        ToiletMode = false;
    }

    void Awake()
    {
        // Created here so the list exists before any Update or activation call adds to it.
        ClipHeads = new List<ClipHead>();
    }

    void Start()
    {
     
    }

    // Update is called once per frame
    void Update()
    {
        foreach (Touch t in Input.touches)
        {
            if (t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary)
            {
                // Any touch that is down, moving or held removes the plain controller heads, every
                // frame it lasts.
                DestoryAllNSClipHead();
            }
            if (t.phase == TouchPhase.Began)
            {
                if (EnableControl)
                {
                    if (ShaverMode)
                    {
                        // The first finger spawns part 1 and the second finger spawns part 2;
                        // further fingers spawn nothing while both parts exist.
                        if (_shaverPart1 == null)
                        {
                            // ScreenToWorldPoint is flattened to z = 0 so spawned objects sit on
                            // the 2D plane.
                            _shaverPart1ShaverLogic = Instantiate(ShaverPart1Prefab, new Vector3(Camera.main.ScreenToWorldPoint(t.position).x, Camera.main.ScreenToWorldPoint(t.position).y, 0), Quaternion.identity);
                            _shaverPart1 = _shaverPart1ShaverLogic.gameObject.GetComponent<ClipHead>();
                            // The fingerId ties this head to its finger for the drag and release
                            // handling below.
                            _shaverPart1.LinkedTouchId = t.fingerId;
                            ClipHeads.Add(_shaverPart1);
                            _shaverPart1ShaverLogic.ShaverPlug = _shaverPart2ShaverPlug;
                        }
                        else if (_shaverPart2 == null)
                        {
                            _shaverPart2ShaverPlug = Instantiate(ShaverPart2Prefab, new Vector3(Camera.main.ScreenToWorldPoint(t.position).x, Camera.main.ScreenToWorldPoint(t.position).y, 0), Quaternion.identity);
                            _shaverPart2 = _shaverPart2ShaverPlug.gameObject.GetComponent<ClipHead>();
                            _shaverPart2.LinkedTouchId = t.fingerId;
                            ClipHeads.Add(_shaverPart2);
                            if (_shaverPart1ShaverLogic != null)
                                _shaverPart1ShaverLogic.ShaverPlug = _shaverPart2ShaverPlug;
                        }
                    }
                    else if (ToiletMode)
                    {
                        if (_stressedPump == null)
                        {
                            _stressedPump = Instantiate(StressedPumpPrefab, new Vector3(Camera.main.ScreenToWorldPoint(t.position).x, Camera.main.ScreenToWorldPoint(t.position).y, 0), Quaternion.identity);
                            _stressedPump.StressedPump.AngerLogic = _angerLogic;
                            _stressedPump.Cliphead.LinkedTouchId = t.fingerId;
                            ClipHeads.Add(_stressedPump.Cliphead);
                        }
                    }
                    else
                    {
                        var newClipPosition = new Vector3(Camera.main.ScreenToWorldPoint(t.position).x, Camera.main.ScreenToWorldPoint(t.position).y, 0);
                        // Checks whether the new touch lands on a head that is waiting to be
                        // destroyed, within 1.1 times its scaled collider width: with size.x 1 and
                        // scale 2, that means within 2.2 units.
                        if (ClipHeads != null && ClipHeads.Count > 0 && ClipHeads.FirstOrDefault(c => c != null && c.StartedDestroy && Vector2.Distance(newClipPosition, c.transform.position) < c.BoxCollider2D.size.x*c.transform.localScale.x*1.1f) != null)
                        {
                            // The wider factor of 1.3 means the head found above also matches, so
                            // First cannot throw, though it may return an earlier head in the
                            // list. StopDestroy revives that head and binds it to this finger.
                            ClipHeads.First(c => c != null && c.StartedDestroy && Vector2.Distance(newClipPosition, c.transform.position)< c.BoxCollider2D.size.x * c.transform.localScale.x * 1.3f).StopDestroy(t.fingerId);
                        } else
                        {
                            // Otherwise every head waiting to be destroyed is dropped before a
                            // fresh head spawns.
                            ClipHeads.Where(h => h != null && h.StartedDestroy).ToList().ForEach(h => Destroy(h.gameObject));
                            ClipHeads.RemoveAll(h => h == null);
                            ClipHead clipHead = Instantiate(ClipHeadPrefab, newClipPosition, Quaternion.identity);
                            // Scale factor is 1.25 − 0.5·√(|5.68 − height − width| / 5.68),
                            // clamped to 0.25–2. If height + width = 5.68, the factor is 1.25; if
                            // height + width = 11.36, it is 1.25 − 0.5·1 = 0.75.
                            clipHead.transform.localScale *= Mathf.Clamp(1.25f-0.5f* Mathf.Sqrt(Mathf.Abs(5.68f-GameConstant.CurrentScreenHeightInch-GameConstant.CurrentScreenWidthInch)/ 5.68f),0.25f,2f);
                            clipHead.LinkedTouchId = t.fingerId;
                            ClipHeads.Add(clipHead);
                        }

                    }
                }
            }
            else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
            {
                // Every head bound to the lifted finger is handled, copied into a list first.
                ClipHeads.Where(h => h != null && h.LinkedTouchId == t.fingerId).ToList().ForEach(h =>
                {
                  // A head that is not touching fur is simply removed.
                  if(!h.IsTouchingFur)
                  {
                         Destroy(h.gameObject);
                  } else
                  {
                        // Picks the closest head that is touching fur and belongs to another
                        // finger.
                        var candidate = ClipHeads.Where(hh => hh != null && hh.LinkedTouchId != t.fingerId && hh.IsTouchingFur);
                        var minDistance = float.MaxValue;
                        ClipHead best = null;
                      foreach(var n in candidate)
                      {
                            if(Vector2.Distance(n.transform.position, h.transform.position)<minDistance)
                            {
                                best = n;
                                minDistance = Vector2.Distance(n.transform.position, h.transform.position);
                            }
                      }
                        if(best!=null)
                        {
                            // Within 1.3 times that head's scaled width, this head starts trailing
                            // it; the return skips the Destroy below.
                            if (minDistance <= (best.BoxCollider2D.size.x * best.transform.localScale.x * 1.3f))
                            {
                                h.StartDestroy(best);
                                return;
                            }
                        }
                    Destroy(h.gameObject);
                    }


                   
                });
                // Objects passed to Destroy this frame still compare non-null until the frame
                // ends, so later RemoveAll calls prune them.
                ClipHeads.RemoveAll(h => h == null);
            }
            else if (EnableControl)
            {
                
                if (ShaverMode || ToiletMode)
                {
                    ClipHeads.Where(h => h!=null && h.LinkedTouchId == t.fingerId).ToList().ForEach(h =>
                    {
                        // Shaver and pump parts jump straight to the finger, except the plug,
                        // which stays put while Charging.
                        if (_shaverPart2ShaverPlug == null || h.gameObject != _shaverPart2ShaverPlug.gameObject || !_shaverPart2ShaverPlug.Charging)
                            h.transform.position = new Vector3(Camera.main.ScreenToWorldPoint(t.position).x, Camera.main.ScreenToWorldPoint(t.position).y, 0);
                    });
                }
                else
                {
                    // Plain heads move through Rigidbody2D.MovePosition, so physics handles their
                    // collisions on the way.
                    ClipHeads.Where(h => h!=null && h.LinkedTouchId == t.fingerId).ToList().ForEach(h => h.Rigidbody2D.MovePosition(new Vector3(Camera.main.ScreenToWorldPoint(t.position).x, Camera.main.ScreenToWorldPoint(t.position).y, 0)));

                }
            }

        }

    }
}
