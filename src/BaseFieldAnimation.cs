/*
 * Provides a field animation base with an elapsed time counter and a duration, and it is complete
 * once time reaches duration. The base Update leaves time unchanged, so a duration of zero
 * completes at once.
 */
using System.Collections.Generic;

// ReSharper disable once CheckNamespace
public class BaseFieldAnimation : IAnimUpdatable
{
	protected int time;
	public int duration;
	private readonly LinkedListNode<IAnimUpdatable> _node;
	private bool _isPlugedIn;

	public BaseFieldAnimation()
	{
		_node = new LinkedListNode<IAnimUpdatable>(this);
	}

	public virtual void Update(int timePassed)
	{
		
	}

	public virtual void ForceComplete()
	{
		// Jumping time to duration and then stepping once lets an override draw its final frame
		// before IsComplete returns true.
		time = duration;
		Update(1);
	}

	public virtual bool IsComplete()
	{
		return time >= duration;
	}

	public virtual LinkedListNode<IAnimUpdatable> GetNode()
	{
		return _node;
	}

	public virtual AnimUpdater Updater
	{
		set
		{
			
		}
	}

	public virtual bool IsPlugedIn
	{
		get { return _isPlugedIn; }
		set { _isPlugedIn = value; }
	}
}
