/*
 * Base for passive party skills: Init stores the owning member for subclasses, and each subclass
 * supplies Resolve.
 */
using UnityEngine;

public abstract class PartySkill
{
	public string name;
	public int requiredLevel;
	public string description;
	
	protected PartyMember owner;
	
	
	
	public virtual void Init(PartyMember owner)
	{
		this.owner = owner;
	}
	
	public abstract void Resolve();
}
