/*
 * Scales every child particle system of an effect by the object's localScale.x. Awake records the
 * unscaled sizes and applies the scale once, and UpdateScale recomputes from those stored values,
 * so repeated calls never compound.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScaleParticles : MonoBehaviour
{
	private void Awake()
	{
		// Get all the particle systems from the children
		ParticleSystem[] particleSystems = gameObject.GetComponentsInChildren<ParticleSystem>();

		// Add the start size
		foreach(var particleSystem in particleSystems)
		{
			// The list is flat: startSize per system, followed by lengthScale and velocityScale
			// when it has a renderer; UpdateScale must visit the same systems in the same order.
			initialSizes.Add(particleSystem.startSize);
			
			var particleSystemRenderer = particleSystem.GetComponent<ParticleSystemRenderer>();
			if(particleSystemRenderer)
			{
				initialSizes.Add(particleSystemRenderer.lengthScale);
				initialSizes.Add(particleSystemRenderer.velocityScale);
			}
		}

		UpdateScale();
	}

	public void UpdateScale()
	{
		float scale = gameObject.transform.localScale.x;
		int index = 0;

		ParticleSystem[] particleSystems = gameObject.GetComponentsInChildren<ParticleSystem>();

		foreach(var particleSystem in particleSystems)
		{
			// For example, a startSize of 0.5 at scale 2 becomes 1.0.
			particleSystem.startSize = initialSizes[index++] * scale;
			var particleSystemRenderer = particleSystem.GetComponent<ParticleSystemRenderer>();
			if(particleSystemRenderer)
			{
				particleSystemRenderer.lengthScale = initialSizes[index++] * scale;
				particleSystemRenderer.velocityScale = initialSizes[index++] * scale;
			}
		}
	}

	List<float> initialSizes = new List<float>();
}
