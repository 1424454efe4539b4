/*
 * Shows collected bits as a count such as "3/10" in a UI text. The total is set separately through
 * SetMaxBits.
 */
using UnityEngine;

namespace Exploration {
    public class Exploration_Level_UI : MonoBehaviour
    {
        public UnityEngine.UI.Text text;
        public static Exploration_Level_UI instance;
        private int maxBits;

        void Start()
        {
            // The static instance is set only in Start, so earlier callers do not see this object.
            instance = this;
        }

        public void SetMaxBits(int maxBits) {
            this.maxBits = maxBits;
        }

        public void OnCollected(int actualBits) {
            text.text = string.Format("{0}/{1}", actualBits, maxBits);
        }
    }
}
