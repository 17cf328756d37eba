/*
 * Artifact that, once resolved, heals each active party member and the player by baseHeal every
 * time its waitTime countdown elapses during a mission; reverting drops the timer and stops the
 * healing.
 */
using UnityEngine;

public class RegenArtifact: Artifact
{
    public float baseHeal;
    public float waitTime;
    
    /// <summary>
    /// Null means inactive; resolve creates it and revert clears it.
    /// </summary>
    private CountdownTimer timer;

	public RegenArtifact(string id): base (id)
	{
        ResolveRoutine = new VoidDelegate(ResolveEffect);
        Revert = new VoidDelegate(RevertEffect);
    }

    public void RevertEffect()
    {
        timer = null;
    }

    public void ResolveEffect()
    {
        description = StringsFactory.Instance.GetString(id + "_DESC", new string[] { MathUtil.GetNumericString(baseHeal), waitTime.ToString() });
        
        timer = new CountdownTimer(waitTime, false);
    }

    public override void Update()
    {
        // Outside a mission the timer is neither advanced nor checked, so time spent there doesn't
        // count.
        if (timer != null && GameManager.Instance.currentMission != null)
        {
            timer.Update();

            if (timer.HasElapsed())
            {
                foreach (PartyMember member in GameManager.Instance.partyManager.members)
                {
                    member.Heal(baseHeal, false);
                }

                GameManager.Instance.playerManager.Heal(baseHeal, false);
                
                // Reset starts the next interval, so with the prototype's waitTime 15 and baseHeal
                // 1.5, a heal of 1.5 repeats each time another 15 passes on the timer.
                timer.Reset();
            }
        }
    }

    public override void UpdateValues()
    {
        // Only baseHeal is rescaled; waitTime keeps its set value.
        baseHeal = MathUtil.GetArtifactScaledValue(this, baseHeal);
        
        cost = MathUtil.GetArtifactCost(this);
    }

    public override Artifact Copy()
    {
        RegenArtifact artifact = new RegenArtifact(id);

        Artifact.CopyAttributes(this, artifact);
        
        artifact.baseHeal = baseHeal;
        
        artifact.waitTime = waitTime;

        return artifact;
    }
}
