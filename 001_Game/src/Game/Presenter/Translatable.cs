/*
 * A TextMeshPro label and the translation keys a text helper uses to fill it.
 */
using UnityEngine;
using TMPro;

namespace Game.Presenter {
	public class Translatable : MonoBehaviour {
        public string note;
		// no need to set
		[Header("No need to set, but must exists in the gameobject")]
		public TextMeshProUGUI label;
		public Translation[] keys = new Translation[1];
	}
}
