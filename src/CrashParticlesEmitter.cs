/*
 * Plays or stops, all at once, every ParticleSystem under an assigned object. Awake collects them
 * and stops them, so they show only after PlayParticles() is called.
 */
using UnityEngine;

public class CrashParticlesEmitter : MonoBehaviour
{
    [SerializeField]
    private GameObject _myParticleGameObject;
    private ParticleSystem[] _myParticles;
    private bool _init;

    public bool Init
    {
        get
        {
            return _init;
        }
        private set
        {
            _init = value;
        }
    }

    void Awake()
    {
        // With no object assigned, Init stays false and PlayParticles logs an error.
        if (_myParticleGameObject == null)
        {
            return;
        }

        _myParticles = _myParticleGameObject.GetComponentsInChildren<ParticleSystem>();
        _init = true;

        PlayParticles(false);
    }

    public void PlayParticles(bool play = true)
    {
        if (_myParticles == null || _myParticles.Length == 0)
        {
            Debug.LogError("No particles to play! " + (transform.parent != null ? transform.parent.name : name));
            return;
        }

        for (int i = 0; i < _myParticles.Length; i++)
        {
            if (play)
            {
                _myParticles[i].Play();
            }
            else
            {
                _myParticles[i].Stop();
            }
        }
    }
}
