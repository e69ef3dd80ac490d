/*
 * Queues commands added during a frame and runs them on the next Update with that frame's delta,
 * then discards them.
 */
using System.Collections.Generic;
using UnityEngine;
using PelroTo;

public class CmdManager : Singleton<CmdManager>
{
	List<BaseCmd> listCmd = new List<BaseCmd>();
	List<BaseCmd> listNextFrameCmd = new List<BaseCmd>();

	public void Update(float delta)
	{
		if(listNextFrameCmd.Count == 0)
			return;

		// Pending commands move to listCmd before they run. Any command that an Execute call adds
		// lands in the emptied listNextFrameCmd and waits for the following Update.
		listCmd.AddRange(listNextFrameCmd);
		listNextFrameCmd.Clear();

		for(int i = 0; i < listCmd.Count; ++i)
		{
			listCmd[i].Execute(delta);
		}
		listCmd.Clear();
	}

	public void AddCmd(BaseCmd cmd)
	{
		listNextFrameCmd.Add(cmd);
	}
}
