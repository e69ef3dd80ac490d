/*
 * Defines the command base class, whose virtual Execute receives the frame delta, and one subclass
 * that overrides it with an empty body.
 */
using UnityEngine;

public abstract class BaseCmd
{
	public virtual void Execute(float delta)
	{ 
	}
}

public class C_LocalPlayerTouchLine : BaseCmd
{
	public override void Execute (float delta)
	{
	}
}
