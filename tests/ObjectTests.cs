using System.Linq;
using UnityEngine;
using Xunit;

public class ObjectTests : GameTest
{
	private static scriptDecoration Decoration()
	{
		GameObject go = new GameObject("decoration");
		go.AddComponent<BoxCollider>();
		Mesh quad = new Mesh();
		quad.vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(0, 1, 0) };
		quad.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };
		go.AddComponent<MeshFilter>().sharedMesh = quad;
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material();
		return go.AddComponent<scriptDecoration>();
	}

	[Fact]
	public void DecorationKeepsItsTypeScaleDepthAndFlipRules()
	{
		scriptDecoration decoration = null;
		EngineHost.BuildScene(() => decoration = Decoration());
		Step();
		Assert.Null(decoration.GetComponent<Collider>());
		Assert.Contains(decoration.transform, scriptDecoration.sm_instances);

		Assert.Equal(11, decoration.ChangeType(-1));
		Assert.Equal(0, decoration.ChangeType(1));
		Assert.Equal(11, decoration.ChangeType(-1));
		Assert.Equal("Decoration 12", decoration.GetTypeString());
		Assert.Equal(0, scriptDecoration.ValidateType(-5));
		Assert.Equal(11, scriptDecoration.ValidateType(12));

		decoration.SetScale(10.0f);
		Assert.Equal(new Vector3(150, 150, 150), decoration.transform.localScale);
		decoration.Scale(10.0f);
		Assert.Equal(120.0f, decoration.m_scale);

		decoration.m_depth = 6;
		Step();
		Assert.Equal(-50.0f, decoration.transform.position.z);
		Assert.Equal(4000, decoration.renderer.material.renderQueue);

		decoration.Flip(-1.0f, 1.0f);
		Assert.Equal(-1.0f, decoration.m_flipX);
		Assert.Equal(new[] { 1.0f, 0.0f, 0.0f, 1.0f }, decoration.GetComponent<MeshFilter>().mesh.uv.Select(uv => uv.x));
		decoration.gameObject.SetActive(false);
		Assert.DoesNotContain(decoration.transform, scriptDecoration.sm_instances);
	}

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
		Assert.Equal(1.05f * 1.05f, explosion.transform.localScale.x, 4);
		Step(2);
		Assert.True(explosion == null);
		Step(80);
		Assert.False(rubble == null);
		Step(40);
		Assert.True(rubble == null);
	}

	[Fact]
	public void NetworkIdTellsOwnerAndLocalIndex()
	{
		scriptNetworkID id = Make<scriptNetworkID>("bullet");
		id.m_networkPlayerToString = "2";
		id.m_localIndex = 1;
		string player;
		int local;
		scriptNetworkID.GetNetworkID(id.transform, out player, out local);
		Assert.Equal(("2", 1), (player, local));
		scriptNetworkID.GetNetworkID(Make("rock").transform, out player, out local);
		Assert.Equal(("-1", -1), (player, local));
		Assert.True(id.isEqual(id));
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
		view.RPC("RPCShot", RPCMode.AllBuffered);
		Assert.Single(Network.SentRPCs);
		scriptNetworkGroups.RemoveAllRPCs();
		Assert.Empty(Network.SentRPCs);
		Object.Destroy(server.gameObject);
		Step();
		Assert.False(Network.isServer);
	}
}
