/*
 * Sends sparkle particles outward from this object's centre while it is enabled. Awake builds a
 * pool of ten inactive prefab instances. Every EmissionRate seconds the Emit coroutine takes an
 * inactive one, or adds a new one to the pool if all are busy, and tweens it. A particle
 * deactivates itself when its outward move finishes, which returns it to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Sniper.Menu.CustomUI.Animations
{
    public class Glitter : MonoBehaviour
    {
        [SerializeField]
        private GameObject _glitterPrefab = default;

        public float StartRadius;
        public float Distance;
        public float MoveSpeed;
        public float TurnSpeed;
        public float EmissionRate;

        private List<Image> _pool;

        private void Awake()
        {
            InitPool();
        }

        private void OnEnable()
        {
            StartCoroutine(Emit());
        }

        private void OnDisable()
        {
            StopAllCoroutines();
        }

        private void InitPool()
        {
            _pool = new List<Image>();
            // Ten is only the starting size; GetFreeParticle grows the list, which never shrinks.
            for (int i = 0; i < 10; i++)
            {
                _pool.Add(Instantiate(_glitterPrefab, transform).GetComponent<Image>());
                _pool[i].gameObject.SetActive(false);
            }
        }

        private Image GetFreeParticle()
        {
            for (int i = 0; i < _pool.Count; i++)
            {
                if (!_pool[i].gameObject.activeInHierarchy)
                {
                    return _pool[i];
                }
            }

            // case where every main pool element is still active
            Image img = Instantiate(_glitterPrefab, transform).GetComponent<Image>();
            _pool.Add(img);
            return img;
        }

        private IEnumerator Emit()
        {
            while (true)
            {
                yield return new WaitForSeconds(EmissionRate);

                Image particle = GetFreeParticle();

                // The direction is picked in a square and normalised, so the particle starts
                // StartRadius local units from the centre.
                Vector3 startDirection = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f));
                particle.transform.localPosition = Vector3.zero + startDirection.normalized * StartRadius;
                particle.transform.localScale = Vector3.zero;
                particle.gameObject.SetActive(true);

                LeanTween.cancel(particle.gameObject); // a reused particle still spins from its last emission
                // Grows from zero to a random size between 0.25 and 1 in 0.15 seconds.
                LeanTween.scale(particle.gameObject, Vector3.one * Random.Range(0.25f, 1f), 0.15f);
                // One full turn takes 1 / TurnSpeed seconds and repeats until cancelled.
                LeanTween.rotateAround(particle.gameObject, Vector3.forward, 360, 1 / TurnSpeed).setLoopClamp();
                // Moves outward by Distance, away from the centre, in world space. The duration is
                // 1 / (MoveSpeed ± 10%); with MoveSpeed 2 that is about 0.45 to 0.56 seconds.
                LeanTween.move(particle.gameObject, particle.transform.position + (particle.transform.position - transform.position).normalized * Distance, 1 / (MoveSpeed + Random.Range(MoveSpeed * -0.1f, MoveSpeed * 0.1f))).setOnComplete(() =>
                {
                    particle.gameObject.SetActive(false);
                });
            }
        }
    }
}
