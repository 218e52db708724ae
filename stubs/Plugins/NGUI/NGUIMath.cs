// Stand-in for NGUI's maths helpers: the spring damping its draggable views use.
using UnityEngine;

public static class NGUIMath
{
	// Velocity decays exponentially, by a factor e per 1/strength seconds.
	public static void SpringDampen(ref Vector2 velocity, float strength, float deltaTime)
	{
		velocity *= (float)System.Math.Exp(-strength * deltaTime);
	}
}
