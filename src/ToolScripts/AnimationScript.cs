using System;
using System.Collections.Generic;
using UnityEngine;

namespace ToolScripts
{
    /// <summary>
    /// Cycles a stage's hammers, each a step of the cycle behind the one before, and calls back each
    /// time a hammer passes a point of its cycle. At strikeStep a hammer strikes and knocks out the
    /// actors within its reach along the path.
    /// </summary>
    public class AnimationScript : MonoBehaviour
    {
        public List<Transform> hammers;
        public float cycleDuration = 1.6f;
        public float strikeStep = 0.09f;
        public float reach = 1f;

        private readonly List<(float step, Action<int> onStep)> _steps = new List<(float, Action<int>)>();
        private StageScript _stage;
        private float _time;

        private void Awake()
        {
            _stage = GetComponentInParent<StageScript>();
            OnAnimationStep(strikeStep, Strike);
        }

        public void OnAnimationStep(float step, Action<int> onStep)
        {
            _steps.Add((step, onStep));
        }

        /// <summary>
        /// The hammer ahead whose reach starts within lookAhead of the actor, and that strikes while an
        /// actor running on at that speed would be within its reach, give or take the frame it moves in.
        /// </summary>
        public Transform HammerAboutToStrike(Transform actor, float lookAhead, float speed)
        {
            for (var i = 0; i < hammers.Count; i++)
            {
                var ahead = Vector3.Dot(hammers[i].position - actor.position, actor.forward);
                var timeToStrike = Mathf.Repeat(strikeStep - Phase(i, _time), 1) * cycleDuration;
                if (ahead > reach && ahead < reach + lookAhead &&
                    timeToStrike > (ahead - reach) / speed - Time.deltaTime &&
                    timeToStrike < (ahead + reach) / speed + Time.deltaTime)
                    return hammers[i];
            }
            return null;
        }

        private float Phase(int index, float time)
        {
            return Mathf.Repeat(time / cycleDuration + (float)index / hammers.Count, 1);
        }

        private void Update()
        {
            var previousTime = _time;
            _time += Time.deltaTime;
            for (var i = 0; i < hammers.Count; i++)
            {
                var from = Phase(i, previousTime);
                var to = Phase(i, _time);
                foreach (var (step, onStep) in _steps.ToArray())
                {
                    if (from <= to ? from < step && step <= to : from < step || step <= to)
                        onStep(i);
                }
            }
        }

        private void Strike(int index)
        {
            var actors = GamePlayManager.Instance.GetActiveActors();
            actors.AddRange(GamePlayManager.Instance.bonusLevelCharactersController.allActors);
            foreach (var actor in actors)
            {
                var along = Vector3.Dot(hammers[index].position - actor.transform.position, actor.transform.forward);
                if (actor.isActiveAndEnabled && actor.CurrentStage == _stage && Mathf.Abs(along) <= reach)
                    actor.KnockOut();
            }
        }
    }
}
