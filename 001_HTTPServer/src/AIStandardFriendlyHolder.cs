/*
 * Drives a StandartFriendly machine like the other holders, and also keeps a marker effect, named
 * by m_friendlyBubble, on the character's transform at m_offset. Init starts the machine before
 * playing the effect, because playing it reads the character through the callback the machine was
 * just given. Tick then replays or restarts the effect each frame as needed.
 */
using UnityEngine;

public class AIStandardFriendlyHolder : FSMHolder
{
    [SerializeField]
    protected StandartFriendly m_fsm = new StandartFriendly();

    [SerializeField]
    private string m_friendlyBubble;

    [SerializeField]
    private Vector3 m_offset = new Vector3( 0.0f, 2.0f, 0.0f );

    private GameObject m_friendlyEffect;

    /// <summary>
    /// The time limiter found on the current effect object; it is replaced only when a replay
    /// returns an effect.
    /// </summary>
    private EffectTimeLimiter m_friendlyEffectTimer;

    public override void Init( FSMCallback callback )
    {
        m_fsm.SetCallback(callback);
        m_fsm.OnStateStarted();
        PlayIdentyFriend();
    }
    public override void DeInit()
    {
        m_fsm.OnStateFinished();
        m_fsm.SetCallback(null);

    }
    public override void Tick( float delta )
    {
        m_fsm.Tick( delta );
        // The effect is replayed when none was obtained, or when it was deactivated while the
        // character is alive; a dead character's inactive effect is left alone.
        if( m_friendlyEffect == null || ( !m_friendlyEffect.activeSelf && m_fsm.GetCallback().GetChar().GetHealth().IsAlive() ) )
        {
            PlayIdentyFriend();
        }
        else if( m_friendlyEffectTimer.IsFinished() && m_fsm.GetCallback().GetChar().GetHealth().IsAlive() )
        {
            // This branch is reached only for an active effect on a live character, and it
            // restarts the limiter once it reports finished.
            m_friendlyEffectTimer.Restart();
        }
    }

    public override void SetTarget( GameObject target )
    {
        m_fsm.SetTarget( target );
    }
    public override void SetMovePoint( GameObject point )
    {
        m_fsm.SetMovePoint(point);
    }
    public override void SetMovePoint( GameObject point, bool run )
    {
        m_fsm.SetMovePoint( point, run );
    }

    public override void SetDefendedCutter( GameObject target )
    {
        Assert.Throw( "Fighter can't defend cutters!" );
    }
    public override void Reset()
    {
        m_fsm.Reset();
    }
    private void PlayIdentyFriend()
    {
        int fear_id = SingletonGameObject<EffectManager>.Instance.GetEffectId( m_friendlyBubble );
        m_friendlyEffect = SingletonGameObject<EffectManager>.Instance.PlayEffect( fear_id, m_fsm.GetCallback().GetChar().GetTransform(), m_offset, Quaternion.identity, false, false, 0 );
        // PlayEffect can return null; the old timer is then kept, and the next Tick tries again
        // because m_friendlyEffect is null.
        if( m_friendlyEffect == null )
        {
            return;
        }
        m_friendlyEffectTimer = m_friendlyEffect.GetComponent<EffectTimeLimiter>();
    }
}
