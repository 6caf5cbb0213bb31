/*
 * Moves this part onto a new Disassemble parent as a linked slider passes each section's
 * threshold, or disassembles it when that section's new parent is no longer assembled.
 */
using UnityEngine;

[AddComponentMenu("Objects/SliderReparent")]
public class SliderReparent : MonoBehaviour
{
		[System.Serializable]
		public class SliderSection
		{
				public float distance;
				public int direction;
				public Disassemble newparent;
		}

		public SliderSection[] sections;
		private Disassemble dis;

		protected void Start ()
		{
				dis = GetComponent<Disassemble> ();
		}

		public void OnLinkedMovement (float deltadist)
		{
				if (dis && dis.GetDisassembleState () == DisassembleState.Disassembled) {
						return;
				}

				foreach (var ss in sections) {
						// direction flips the comparison: with direction -1 and distance -0.2, a
						// value of -0.3 passes because 0.3 > 0.2.
						if (ss.direction * deltadist > ss.direction * ss.distance) {
								if (ss.newparent.GetDisassembleState () == DisassembleState.Assembled) {
										dis.ReparentProgressTransform (ss.newparent.transform);
										transform.parent = ss.newparent.transform;
								} else {
										dis.OnDisassemble ();
										break;
								}
						}
				}
		}
}
