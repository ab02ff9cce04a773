/*
 * Checks that Quat_32b packing then unpacking keeps several rotations nearly unchanged.
 */
using UnityEngine;
using Xunit;

public class SyncTests
{
	[Fact]
	public void Quat32bRoundTripsARotationWithinItsPrecision()
	{
		foreach (Vector3 euler in new[] { new Vector3(10, 20, 30), new Vector3(300, 45, 0), new Vector3(0, 170, 80), new Vector3(0, 180, 90), Vector3.zero })
		{
			Quaternion q = Quaternion.Euler(euler);
			Quaternion back = Quat_32b.Convert(Quat_32b.Convert(q));
			// q and -q are the same rotation, hence Abs. A dot above 0.9999 allows about 1.6
			// degrees.
			Assert.True(Mathf.Abs(Quaternion.Dot(q, back)) > 0.9999f, euler + " came back as " + back);
		}
	}
}
