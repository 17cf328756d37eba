/*
 * Artifact that changes the shared MathUtil.addHp bonus and then has each party member, active and
 * benched, recompute its stats so the change shows at once.
 */
using UnityEngine;

public class PartyHpArtifact: Artifact
{
    public float addHp;

	public PartyHpArtifact(string id): base (id)
	{
        ResolveRoutine = new VoidDelegate(ResolveEffect);
        Revert = new VoidDelegate(RevertEffect);
    }

    public void RevertEffect()
    {
        MathUtil.addHp -= addHp;
        
        // Recomputes members after the total has changed, on both resolve and revert.
        UpdatePartyStats();
    }

    public void ResolveEffect()
    {
        description = StringsFactory.Instance.GetString(id + "_DESC", new string[] { MathUtil.GetNumericString(addHp) });
        
        MathUtil.addHp += addHp;
        
        UpdatePartyStats();
    }

    /// <summary>
    /// Calls ResolveStatUpgrade on benched members first, then on active ones.
    /// </summary>
    public void UpdatePartyStats()
    {
        PartyManager partyManager = GameManager.Instance.partyManager;
        
        foreach (PartyMember member in partyManager.memberBench)
        {
            member.ResolveStatUpgrade();
        }
        
        foreach (PartyMember member in partyManager.members)
        {
            member.ResolveStatUpgrade();
        }
    }

    public override void UpdateValues()
    {
        // Revert subtracts the current addHp, so rescaling between resolve and revert changes the
        // amount taken back.
        addHp = MathUtil.GetArtifactScaledValue(this, addHp);
        
        cost = MathUtil.GetArtifactCost(this);
    }

    public override Artifact Copy()
    {
        PartyHpArtifact artifact = new PartyHpArtifact(id);

        Artifact.CopyAttributes(this, artifact);
        
        artifact.addHp = addHp;
		
        return artifact;
    }
}
