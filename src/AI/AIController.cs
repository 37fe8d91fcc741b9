using DataScripts;
using GameUI;
using ToolScripts;
using ToolScripts.Extentions;
using UnityEngine;

namespace AI
{
    /// <summary>
    /// A bot. It runs by itself, but stops before a hammer about to strike, unless it rolls a mistake.
    /// </summary>
    public class AIController : ActorControllerBase
    {
        public static float DefaultAiMistakeRate = 0.5f;
        public static float MinAiMistakeRate = 0.05f;

        /// <summary>
        /// How far beyond a hammer's reach the bot looks for it.
        /// </summary>
        public float lookAhead = 1.5f;

        private Transform _hammerAhead;
        private bool _ignoresHammerAhead;

        /// <summary>
        /// The chance to run on under a hammer about to strike: DefaultAiMistakeRate divided by AiPower
        /// raised to MathpowerOfAiPower, or under the former rule falling in a straight line to
        /// MinAiMistakeRate at MaxAiPower; never below MinAiMistakeRate.
        /// </summary>
        public static float MistakeRate
        {
            get
            {
                var aiPower = (float)GamePlayManager.AiPower;
                if (FirebaseController.UseFormerAiSystem)
                    return Mathf.Lerp(DefaultAiMistakeRate, MinAiMistakeRate, aiPower / FirebaseController.MaxAiPower);
                return Mathf.Max(MinAiMistakeRate,
                    DefaultAiMistakeRate / Mathf.Pow(aiPower, FirebaseController.MathpowerOfAiPower));
            }
        }

        public void GenerateRandomCharType()
        {
            SetCharacterType(RandomStoreItem(StoreItemType.Character).characterPrefabId);
        }

        public void GenerateRandomSkin()
        {
            SetCharacterTexture(RandomStoreItem(StoreItemType.Shirt).shirtTexture);
        }

        public void GenerateRandomAnimation()
        {
            SetAnimation(RandomStoreItem(StoreItemType.Animation).animationClipId);
        }

        private static StoreItemScript RandomStoreItem(StoreItemType itemType)
        {
            return StoreManager.Instance.typeDatas.Find(typeData => typeData.type == itemType).Items.RandomItem();
        }

        /// <summary>
        /// The mistake is rolled once for each hammer the bot comes to.
        /// </summary>
        protected override bool WantsToRun()
        {
            var hammers = CurrentStage.GetComponent<AnimationScript>();
            var hammer = hammers ? hammers.HammerAboutToStrike(transform, lookAhead, speed) : null;
            if (hammer != _hammerAhead)
            {
                _hammerAhead = hammer;
                _ignoresHammerAhead = hammer && Random.value < MistakeRate;
            }
            return !hammer || _ignoresHammerAhead;
        }
    }
}
