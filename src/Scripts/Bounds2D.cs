/*
 * Accumulates a bounding rectangle over added 2D points and reports its corners, center, size and
 * whether a point lies inside.
 */
using UnityEngine;

[System.Serializable]
public class Bounds2D {
	/// <summary>
	/// The limits start inverted, so the first Add sets all four of them to that point.
	/// </summary>
	public float maxX = Mathf.NegativeInfinity;
	public float maxY = Mathf.NegativeInfinity;
	public float minX = Mathf.Infinity;
	public float minY = Mathf.Infinity;

	public void Add(Vector2 a){
		if (a.x > maxX)
			maxX = a.x;
		if (a.x < minX)
			minX = a.x;
		if (a.y > maxY)
			maxY = a.y;
		if (a.y < minY)
			minY = a.y;
	}

	public void Reset(){
		maxX = maxY = Mathf.NegativeInfinity;
		minX = minY = Mathf.Infinity;
	}

	public Vector2 GetCenter(){
		// With no points added, the infinite limits make this NaN.
		return new Vector2(Mathf.Lerp(minX,maxX,.5f),Mathf.Lerp(minY,maxY,.5f));
	}

	public Vector2 GetMin(){
		return new Vector2(minX, minY);
	}

	public Vector2 GetMax(){
		return new Vector2(maxX, maxY);
	}

	public Vector2 GetAspect(){
		return new Vector2(maxX - minX, maxY - minY);
	}

	public bool Contains(Vector2 point){
		// The comparisons are strict, so points on an edge count as outside.
		return point.x > minX && point.x < maxX && point.y > minY && point.y < maxY;
	}

}
