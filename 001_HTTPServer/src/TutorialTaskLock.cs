/*
 * A tutorial step that finishes once the player locks onto an opponent, either by tapping a living
 * character that is not moving to a point or by pressing and releasing the Lock axis. IsDone
 * stores the chosen target in m_target. On completion Tick re-enables the player, shows messages
 * and passes that target to the player's state controller. SetActive turns locking on and samples
 * the Lock axis, so a button already held when the step starts is not taken as a new press.
 */
using UnityEngine;

[System.Serializable]
public class TutorialTaskLock : TutorialTask
{
    private CharacterStateControllerPlayer m_controller;
    private Target m_target;
    private Vector2 m_touchPosition = Vector2.zero;
    /// <summary>
    /// Maximum ray length in world units for the tap raycast in PlayerLockToCharacter.
    /// </summary>
    private float m_visibleDistanceLock = 100f;
    private bool m_isLockAxisHold;
    private const string LockAxisKey = "Lock";
    protected float m_doubleClickTimeEnd;
    protected bool m_firstClick;
    protected bool m_secondClick;
    protected float m_doubleClickTime = 0.5f;

    public override void Init(TutorialManager.TutorialHands hands, Atlas joystickAtlas, Atlas keyboardAtlas)
    {
        Init(hands, TutorialTask.TaskName.TN_lock, joystickAtlas, keyboardAtlas);
    }


    protected override void Init(TutorialManager.TutorialHands hands, TutorialTask.TaskName name, Atlas joystickAtlas, Atlas keyboardAtlas)
    {
        base.Init(hands, name, joystickAtlas, keyboardAtlas);

        m_animationName = "Hand_tap_tap";
        m_animationLength = m_animation[m_animationName].clip.length;
        m_animationLengthInvert = 1.0f / m_animationLength;

        m_controller = SingletonManual<CharacterManager>.Instance.GetPlayer().GetStateController() as CharacterStateControllerPlayer;
    }

    protected override bool IsDone()
    {
        // Every touch that began this frame is tested, and the first one that hits a valid
        // character ends the step.
        foreach (Touch touch in Input.touches)
        {
            if (touch.phase == TouchPhase.Began)
            {
                m_touchPosition.Set(touch.position.x, touch.position.y);
                if (PlayerLockToCharacter(m_touchPosition))
                {
                    return true;
                }
            }
        }

        // Edge detection on the Lock axis: a rising edge starts pad locking, and a falling edge
        // stops it. It succeeds only if StopLockingPad reports a lock, and the controller's
        // current opponent then becomes the target.
        if (!m_isLockAxisHold && InputUtils.GetAxisRawInt(LockAxisKey) != 0)
        {
            m_controller.StartLockingPad(false);
        }
        else if (m_isLockAxisHold && InputUtils.GetAxisRawInt(LockAxisKey) == 0)
        {
            if (m_controller.StopLockingPad(true, true))
            {
                m_target = m_controller.TargetOpp;
                return true;
            }
        }

        // Stored on every frame that does not succeed, so the next call compares against this
        // frame's axis state.
        m_isLockAxisHold = InputUtils.GetAxisRawInt(LockAxisKey) != 0;
        return false;
    }

    public override void Tick()
    {
        base.Tick();
        if (m_active)
        {
            if (IsDone() || m_forceDone)
            {
                m_active = false;
                m_done = true;

                StopDisableAnimation();
                
                CharacterHelper.Enable(SingletonManual<CharacterManager>.Instance.GetPlayer());
                SingletonGameObject<MessageManager>.Instance.SetActive(true);
                // m_target holds whatever the last successful IsDone stored, or its earlier value
                // if the step ended through m_forceDone.
                m_controller.SetLockOpponent(m_target);

            }
        }
    }

    public override void SetActive(CursorController.InputType lastInputType)
    {
        base.SetActive(lastInputType);
        CharacterStateControllerPlayer controller = SingletonManual<CharacterManager>.Instance.GetPlayer().GetStateController() as CharacterStateControllerPlayer;
        controller.SetLockEnable(true);

        m_tail2D.enabled = false;

        m_isLockAxisHold = InputUtils.GetAxisRawInt(LockAxisKey) != 0;
    }

    private bool PlayerLockToCharacter(Vector2 clickPosition)
    {
        Ray ray = SingletonManual<CameraManager>.Instance.GetMainCamera().ScreenPointToRay(clickPosition);
        Vector3 cameraPosition = SingletonManual<CameraManager>.Instance.GetMainCamera().transform.position;
        // -1 means no candidate has been found yet, so the first valid hit is always taken.
        float nearestSqrDistance = -1f;
        Target result = null;

        // Only colliders on the Characters layer count, and every hit along the ray is examined,
        // not only the first one.
        RaycastHit[] hits = Physics.RaycastAll(ray, m_visibleDistanceLock, 1 << LayerMask.NameToLayer("Characters"));

        foreach (RaycastHit hit in hits)
        {
            Character character = hit.collider.GetComponent<Character>();
            if (!character.IsPlayer())
            {
                if (character.GetHealth().IsDead())
                {
                    continue;
                }
                AIController aIController = character.GetComponent<AIController>();
                // Dead characters and characters whose AI is moving to a point are skipped, and
                // the player is never a candidate.
                if (aIController && aIController.GetStatus() == CharacterStateController.Status.MoveToPoint)
                {
                    continue;
                }

                // The candidate nearest the camera wins, compared by squared distance. For
                // example, hits at squared distances 25 and 9 leave the one at 9.
                float currentSqrDistance = (character.GetPosition() - cameraPosition).sqrMagnitude;
                if (nearestSqrDistance < 0f || currentSqrDistance < nearestSqrDistance)
                {
                    result = new Target(character);
                    nearestSqrDistance = currentSqrDistance;
                }
            }
        }
        if (result == null)
        {
            return false;
        }
        m_target = result;
        return true;
    }
};
