/*
 * Survival-mode session for one character that adds no statistics of its own; Init and DeInit only
 * call the base.
 */
using LORROTEC.MultiplayerCommands;

public class RealTimeSurvivalSession : RealTimeBaseSession
{
  public RealTimeSurvivalSession(Character character, StRealTime statistic)
    : base(character, statistic)
  {
  }

  public override void Init()
  {
    base.Init();
  }

  public override void DeInit()
  {
    base.DeInit();
  }
}
