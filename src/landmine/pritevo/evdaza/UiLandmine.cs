/*
 * Draws the board received as ui_landmine messages and turns a tap or a left click into a dig or
 * flag event. Each cell is cached as an InfoUiLandmine under the same 10000*y+x key the desktop
 * module uses, and it gets its own child object with a SpriteRenderer. FlashLandmine chooses the
 * sprite from the cell status. Update maps the pointer back to a cell through mStep, and mDig,
 * which OnTool switches, picks between landmine_dig and landmine_flag. Only cells that have
 * already been received can be acted on.
 */
using System.Collections.Generic;
using SimpleJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using Pomelo.DotNetClient;

namespace landmine.pritevo.evdaza
{
    /// <summary>
    /// Keeps the status last drawn for a cell, so its sprite is reloaded only when the status
    /// changes.
    /// </summary>
    class InfoUiLandmine
    {
        public SpriteRenderer Sprite;
        public int X;
        public int Y;
        public int Status;
    }

    public class UiLandmine : MonoBehaviour
    {
        /// <summary>
        /// Set to 1 by OnUiMoveDown and back to 0 by OnUiMoveUp. It is only read in the Moved phase
        /// of Update.
        /// </summary>
        private int mMove = 0;
        /// <summary>
        /// 1 means dig mode, which is the starting mode, and 0 means flag mode. OnTool toggles it,
        /// and Update reads it to choose which event to send.
        /// </summary>
        private int mDig = 1;
        /// <summary>
        /// Cell size in world units. Both the placement in OnLandmine and the pointer-to-cell
        /// mapping in Update use it, so changing it keeps them consistent.
        /// </summary>
        private float mStep = 0.32f;
        private Dictionary<int, InfoUiLandmine> mLandmine = new Dictionary<int, InfoUiLandmine>();

        SpriteState mToolStatusDrag = new SpriteState();
        SpriteState mToolStatusFlag = new SpriteState();

        // Use this for initialization
        void Start()
        {
            // Loads the dig and flag sprite sets once in Start. OnTool swaps them onto the tool
            // button.
            mToolStatusDrag.highlightedSprite = ModuleSceneLoader.GetInstance().Load<Sprite>("tool_normal_dig");
            mToolStatusDrag.pressedSprite = ModuleSceneLoader.GetInstance().Load<Sprite>("tool_press_dig");
            mToolStatusFlag.highlightedSprite = ModuleSceneLoader.GetInstance().Load<Sprite>("tool_normal_flag");
            mToolStatusFlag.pressedSprite = ModuleSceneLoader.GetInstance().Load<Sprite>("tool_press_flag");
        }

        private void OnEnable()
        {
            ServiceMessage.GetInstance().AddListener<List<InfoLandmine>>("ui_landmine", OnLandmine);
        }

        private void OnDisable()
        {
            ServiceMessage.GetInstance().RemoveListener<List<InfoLandmine>>("ui_landmine", OnLandmine);
        }

        public void OnUiMoveDown()
        {
            mMove = 1;
        }

        public void OnUiMoveUp()
        {
            mMove = 0;
        }

        /// <summary>
        /// Flips between the two modes and shows the sprite set for the mode just entered. For
        /// example, pressing it in dig mode shows the flag sprites and sets mDig to 0.
        /// </summary>
        public void OnTool(Button button)
        {
            if (mDig == 1)
            {
                button.spriteState = mToolStatusFlag;
                button.image.sprite = mToolStatusFlag.highlightedSprite;
                mDig = 0;
            }
            else
            {
                button.spriteState = mToolStatusDrag;
                button.image.sprite = mToolStatusDrag.highlightedSprite;
                mDig = 1;
            }
        }

        /// <summary>
        /// Merges a change list into the drawn board. A known cell is redrawn only if its status
        /// differs, and an unknown cell gets a new child object under this transform.
        /// </summary>
        private void OnLandmine(List<InfoLandmine> landmines)
        {
            InfoUiLandmine block = null;
            int index = -1;
            GameObject parent = null;
            for (int i = 0; i < landmines.Count; i++)
            {
                index = ToIndex(landmines[i].X, landmines[i].Y);
                if (mLandmine.TryGetValue(index, out block))
                {
                    if (block.Status != landmines[i].Status)
                    {
                        block.Status = landmines[i].Status;
                        FlashLandmine(block.Status, block.Sprite);
                    }
                }
                else
                {
                    block = new InfoUiLandmine { X = landmines[i].X, Y = landmines[i].Y, Status = landmines[i].Status };
                    parent = new GameObject();
                    parent.transform.parent = transform;
                    // Centres the sprite in its cell. With mStep 0.32, cell (2,1) sits at local
                    // position (0.8, 0.48).
                    parent.transform.localPosition = new Vector3(block.X * mStep + 0.5f * mStep, block.Y * mStep + 0.5f * mStep, 0);
                    parent.transform.localScale = Vector3.one;
                    block.Sprite = parent.AddComponent<SpriteRenderer>();
                    FlashLandmine(block.Status, block.Sprite);
                    mLandmine.Add(index, block);
                }
            }
        }

        /// <summary>
        /// Maps any known status code to a sprite named block_ followed by the code, so status 11
        /// loads block_11. An unknown code is logged and leaves the current sprite in place. A
        /// sprite that fails to load is also logged.
        /// </summary>
        private void FlashLandmine(int status, SpriteRenderer sprite)
        {
            string res = null;
            switch (status)
            {
                case LANDMINEBLOCK.TAG_ONE:
                case LANDMINEBLOCK.TAG_TWO:
                case LANDMINEBLOCK.TAG_THREE:
                case LANDMINEBLOCK.TAG_FOUR:
                case LANDMINEBLOCK.TAG_FIVE:
                case LANDMINEBLOCK.TAG_SIX:
                case LANDMINEBLOCK.TAG_SEVEN:
                case LANDMINEBLOCK.TAG_EIGHT:
                case LANDMINEBLOCK.LANDMINE_NONE:
                case LANDMINEBLOCK.LANDMINE_BLOCK:
                case LANDMINEBLOCK.LANDMINE_LANDMINE:
                case LANDMINEBLOCK.FLAG_ONE:
                case LANDMINEBLOCK.FLAG_TWO:
                    res = string.Format("block_{0}", status);
                    break;
                default:
                    Debug.LogError("status error:" + status);
                    return;
            }
            sprite.sprite = ModuleSceneLoader.GetInstance().Load<Sprite>(res);
            if (null == sprite.sprite)
            {
                Debug.LogError("can not load file:" + res);
            }
        }

        /// <summary>
        /// Negative coordinates give -1, which is never a key in mLandmine.
        /// </summary>
        private int ToIndex(int x, int y)
        {
            if (0 > x || 0 > y)
            {
                return -1;
            }
            return 10000 * y + x;
        }

        // Update is called once per frame
        void Update()
        {
            // Only the first touch is read. The mouse branch below runs only when there are no
            // touches.
            if (1 <= Input.touchCount)
            {
                // Touches that start over a UI element are ignored, so presses on the tool button
                // do not dig the board. A touch is asked about by its finger, not as the mouse.
                if (EventSystem.current.IsPointerOverGameObject(Input.touches[0].fingerId))
                {
                    return;
                }
                if (Input.touches[0].phase == TouchPhase.Began)
                {
                }
                else if (Input.touches[0].phase == TouchPhase.Moved)
                {
                    if (1 == mMove)
                    {
                    }
                }
                else if (Input.touches[0].phase == TouchPhase.Ended)
                {
                    if (EventSystem.current.IsPointerOverGameObject(Input.touches[0].fingerId))
                    {
                        return;
                    }
                    Vector2 touch = Input.touches[0].position;
                    touch = Camera.main.ScreenToWorldPoint(touch);
                    // The floor gives a point left of or below the origin a negative cell, which is
                    // ignored. The ContainsKey check limits input to cells that exist.
                    int x = (int)Mathf.Floor((touch.x - transform.position.x) / mStep);
                    int y = (int)Mathf.Floor((touch.y - transform.position.y) / mStep);
                    Debug.Log("touch position: [" + Input.touches[0].position.x + "," + Input.touches[0].position.y + "] => [" + x + "," + y + "]");

                    if (0 <= x && 0 <= y && mLandmine.ContainsKey(ToIndex(x, y)))
                    {
                        // Dig mode sends landmine_dig and flag mode sends landmine_flag.
                        // ModuleDesktopLandmine handles both.
                        if (1 == mDig)
                        {
                            ServiceMessage.GetInstance().Notify<int, int>("landmine_dig", x, y);
                        }
                        else
                        {
                            ServiceMessage.GetInstance().Notify<int, int>("landmine_flag", x, y);
                        }
                    }
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                // The mouse path acts on release of the left button. It ignores clicks over UI
                // using the no-argument IsPointerOverGameObject check for the mouse pointer.
                if (EventSystem.current.IsPointerOverGameObject())
                {
                    return;
                }
                Vector3 mouse = Input.mousePosition;
                mouse = Camera.main.ScreenToWorldPoint(mouse);
                // Uses the same floor-by-mStep mapping as the touch path. For example, a world
                // offset of 0.75 gives 0.75 / 0.32 = 2.34, which is cell 2.
                int x = (int)Mathf.Floor((mouse.x - transform.position.x) / mStep);
                int y = (int)Mathf.Floor((mouse.y - transform.position.y) / mStep);
                Debug.Log("mouse position: [" + mouse.x + "," + mouse.y + " => [" + x + "," + y + "]");

                if (0 <= x && 0 <= y && mLandmine.ContainsKey(ToIndex(x, y)))
                {
                    if (1 == mDig)
                    {
                        ServiceMessage.GetInstance().Notify<int, int>("landmine_dig", x, y);
                    }
                    else
                    {
                        ServiceMessage.GetInstance().Notify<int, int>("landmine_flag", x, y);
                    }
                }
            }
        }
    }
}
