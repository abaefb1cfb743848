/*
 * Turns swipe vectors from the "touch_direction" message into Tetris commands for the player whose
 * index is mNumber. TransDirection maps each vector to a direction code. OnTouchDirection counts
 * how many times in a row the same code arrives, then sends "tetris_down" or "tetris_move". Codes
 * 2, 3 and 4 send three moves per swipe once the count reaches mAccelerateCount. Listening is tied
 * to OnEnable and OnDisable, so a disabled control sends nothing.
 */
using UnityEngine;

public class ModuleUserControl : MonoBehaviour
{
    /// <summary>
    /// the direction last time
    /// </summary>
    protected int mDirectionLast;
    /// <summary>
    /// the same direction count
    /// </summary>
    protected int mDirectionCount;
    /// <summary>
    /// the player
    /// </summary>
    protected InfoPlayerTetris mUser;
    /// <summary>
    /// the game
    /// </summary>
    protected InfoGameTetris mGame;

    /// <summary>
    /// the number
    /// </summary>
    public int mNumber = -1;
    /// <summary>
    /// How many times the direction is pressed, the control is sped up
    /// </summary>
    public int mAccelerateCount = 3;

    // Use this for initialization
    void Start()
    {
        mGame = InfoGameTetris.GetInstance();
        // mNumber must index an existing player. If it is out of range, only the error is logged
        // and mUser stays null, but the listener added in OnEnable still sends messages with this
        // mNumber.
        if (0 > mNumber || mGame.Players.Count <= mNumber)
        {
            Debug.LogError("玩家索引超出范围:" + mNumber);
            return;
        }
        mUser = mGame.Players[mNumber];
    }

    void OnEnable()
    {
        ServiceMessage.GetInstance().AddListener<Vector2>("touch_direction", OnTouchDirection);
    }

    void OnDisable()
    {
        ServiceMessage.GetInstance().RemoveListener<Vector2>("touch_direction", OnTouchDirection);
    }

    /// <summary>
    /// on touch direction
    /// </summary>
    /// <param name="direction"></param>
    void OnTouchDirection(Vector2 direction)
    {
        Debug.Log("direction:" + direction);
        int direct = TransDirection(direction);
        // A near-zero vector gives code 0, and that also counts as a direction, so a still touch
        // between two right swipes restarts the count. The field starts at 0, so the first real
        // swipe resets the count to 0.
        if (direct == mDirectionLast)
            ++mDirectionCount;
        else
            mDirectionCount = 0;
        mDirectionLast = direct;
        switch (direct)
        {
            // Down is sent once per swipe and never accelerates, though it still advances the
            // repeat count.
            case 1:     // down
                ServiceMessage.GetInstance().Notify<int>("tetris_down", mNumber);
                break;
            case 2:     // right
                // With the default of 3, the first three right swipes in a row have counts 0, 1
                // and 2 and move one cell each. The fourth and later ones send three moves.
                if (mAccelerateCount <= mDirectionCount)
                {
                    // accelerate
                    ServiceMessage.GetInstance().Notify<int, int, int>("tetris_move", mNumber, 1, 0);
                    ServiceMessage.GetInstance().Notify<int, int, int>("tetris_move", mNumber, 1, 0);
                    ServiceMessage.GetInstance().Notify<int, int, int>("tetris_move", mNumber, 1, 0);
                }
                else
                {
                    ServiceMessage.GetInstance().Notify<int, int, int>("tetris_move", mNumber, 1, 0);
                }
                break;
            case 3:     // up
                if (mAccelerateCount <= mDirectionCount)
                {
                    // accelerate
                    ServiceMessage.GetInstance().Notify<int, int, int>("tetris_move", mNumber, 0, -1);
                    ServiceMessage.GetInstance().Notify<int, int, int>("tetris_move", mNumber, 0, -1);
                    ServiceMessage.GetInstance().Notify<int, int, int>("tetris_move", mNumber, 0, -1);
                }
                else
                {
                    ServiceMessage.GetInstance().Notify<int, int, int>("tetris_move", mNumber, 0, -1);
                }
                break;
            case 4:     // left
                if (mAccelerateCount <= mDirectionCount)
                {
                    // accelerate
                    ServiceMessage.GetInstance().Notify<int, int, int>("tetris_move", mNumber, -1, 0);
                    ServiceMessage.GetInstance().Notify<int, int, int>("tetris_move", mNumber, -1, 0);
                    ServiceMessage.GetInstance().Notify<int, int, int>("tetris_move", mNumber, -1, 0);
                }
                else
                {
                    ServiceMessage.GetInstance().Notify<int, int, int>("tetris_move", mNumber, -1, 0);
                }
                break;
        }
    }

    int TransDirection(Vector2 direction)
    {
        // Vectors below 0.0001 on both axes return 0, which no case in OnTouchDirection handles,
        // so nothing is sent.
        if (0.0001f > Mathf.Abs(direction.x) && 0.0001f > Mathf.Abs(direction.y))
            return 0;
        // The diagonals y = x and y = -x split the plane into four sectors: (0,1) gives 1, (1,0)
        // gives 2, (0,-1) gives 3 and (-1,0) gives 4. Because the comparisons are strict, (1,1)
        // gives 2 and (-1,-1) gives 3.
        if (direction.y > direction.x)
        {
            if (direction.y > -direction.x)
                return 1;
            else
                return 4;
        }
        else
        {
            if (direction.y > -direction.x)
                return 2;
            else
                return 3;
        }
    }

    /// <summary>
    /// Public and parameterless, so it can be bound as a UI button callback. It sends only this
    /// player's number with "tetris_deformation".
    /// </summary>
    public void OnButtonChange()
    {
        ServiceMessage.GetInstance().Notify<int>("tetris_deformation", mNumber);
    }

    public void OnButtonAccelerate()
    {

    }
}
