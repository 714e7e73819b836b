/*
 * Pooled particle effect. Init stores the shared queue and hides the object. Play shows it at a
 * position and schedules End, which stops it, hides it and returns it to the queue.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleWrapper : MonoBehaviour {
    ParticleSystem particle;
    float duration;

    Queue<ParticleWrapper> queue;

    public void Init(Queue<ParticleWrapper> pQueue, bool enqueue = false) {
        particle = gameObject.GetComponent<ParticleSystem>();
        gameObject.SetActive(false);
        queue = pQueue;
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[100];
        particle.GetParticles(particles);
        if (enqueue) {
            queue.Enqueue(this);
        }
    }

    public void SetDuration(float d) {
        duration = d;
    }

    public void Play(Vector3 position) {
        gameObject.SetActive(true);
        particle.gameObject.transform.localPosition = position;
        particle.Play();    
        // Without an earlier SetDuration call the delay is 0, so End runs right away.
        Invoke("End", duration);
    }

    public void End() {
        particle.Stop();
        gameObject.SetActive(false);
        queue.Enqueue(this);
    }
}
