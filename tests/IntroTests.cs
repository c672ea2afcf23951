using UnityEngine;
using Xunit;

public class IntroTests
{
	[Fact]
	public void SpaceEndsTheTitleAndRunsTheIntroDialog()
	{
		Play.Load();
		Play.Do("press space", "wait 12");
		Assert.True(GameManager.ms_Instance.m_Player.GetComponent<SimpleController>().m_FreezeMotion);
		Play.Do("press space", "wait 0.1");
		Assert.False(GameManager.ms_Instance.m_Player.GetComponent<SimpleController>().m_FreezeMotion);
		Assert.True(GameManager.ms_Instance.m_Player.GetComponent<SimpleController>().m_WaypointMotion);
	}
}
