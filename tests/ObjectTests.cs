/*
 * Checks single game objects in isolation: the follower's averaging, how long explosions and
 * rubble live, the fallback network id, min-heap ordering, and the test server with its network
 * groups.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ObjectTests : GameTest
{
	[Fact]
	public void FollowerSitsAtTheAverageOfItsActiveMasters()
	{
		scriptXYFollower follower = Make<scriptXYFollower>("follower");
		GameObject a = Make("a");
		GameObject b = Make("b");
		GameObject c = Make("c");
		b.transform.position = new Vector3(10, 20, 5);
		c.transform.position = new Vector3(100, 100, 0);
		c.SetActive(false);
		// a sits at the origin, b at (10,20,5), c is inactive and the null entry is skipped, so x
		// and y average a and b to (5,10) while z comes from m_z, not from b.
		follower.m_masters = new[] { a.transform, b.transform, c.transform, null };
		follower.m_z = -3;
		Step();
		Assert.Equal(new Vector3(5, 10, -3), follower.transform.position);
	}

	[Fact]
	public void MeshExplosionGrowsThenGoesAndRubbleGoesAfterItsLifetime()
	{
		scriptMeshExplosion explosion = Make<scriptMeshExplosion>("explosion");
		scriptLandRubble rubble = Make<scriptLandRubble>("rubble");
		Step(2);
		// Scale is expected to grow by 1.05 per step, so two steps give 1.1025, checked to four
		// decimals.
		Assert.Equal(1.05f * 1.05f, explosion.transform.localScale.x, 4);
		Step(2);
		// Unity's == null is true for destroyed objects; rubble is still alive at 84 steps and
		// gone by 124.
		Assert.True(explosion == null);
		Step(80);
		Assert.False(rubble == null);
		Step(40);
		Assert.True(rubble == null);
	}

	[Fact]
	public void NetworkIdOfAnObjectWithoutOneIsMinusOne()
	{
		string player;
		int local;
		scriptNetworkID.GetNetworkID(Make("rock").transform, out player, out local);
		Assert.Equal(("-1", -1), (player, local));
	}

	[Fact]
	public void MinHeapGivesTheLowestScoreFirstTiesLastInFirstOut()
	{
		scriptMinHeap heap = new scriptMinHeap();
		string[] names = { "a", "b", "c", "d", "e" };
		float[] scores = { 5, 3, 8, 3, 1 };
		for (int i = 0; i < names.Length; i++)
		{
			heap.Add(new scriptMapNode { m_f = scores[i], m_x = i });
		}
		string order = "";
		while (!heap.IsEmpty())
		{
			order += names[heap.ExtractFirst().m_x];
		}
		// Score 1 (e) comes first, then the tied 3s with d, added after b, ahead of b, then 5 (a)
		// and 8 (c).
		Assert.Equal("edbac", order);
	}

	private sealed class Shooter : MonoBehaviour
	{
		[RPC]
		private void RPCShot()
		{
		}
	}

	[Fact]
	public void TestServerStartsAServerAndRemovingGroupsDropsBufferedCalls()
	{
		scriptTestServer server = Make<scriptTestServer>("server");
		Step();
		Assert.True(Network.isServer);
		Network.AddRemotePeer();
		NetworkView view = Make<NetworkView>("bullet");
		view.gameObject.AddComponent<Shooter>();
		view.group = scriptNetworkGroups.NETWORK_GROUP_ID_BULLETS;
		// One AllBuffered call on the bullets group leaves one sent RPC, which RemoveAllRPCs is
		// expected to drop.
		view.RPC("RPCShot", RPCMode.AllBuffered);
		Assert.Single(Network.SentRPCs);
		scriptNetworkGroups.RemoveAllRPCs();
		Assert.Empty(Network.SentRPCs);
		Object.Destroy(server.gameObject);
		Step();
		Assert.False(Network.isServer);
	}
}
