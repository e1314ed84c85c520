/*
 * Fills a UI image in proportion to a percentage, keeping the fraction in value.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressbarController : MonoBehaviour
{
	[SerializeField]
	private Image frontend;

	private float value;

	public ProgressbarController() {

	}

	public void SetPercent(float percent) {
		this.value = percent / 100f;

		// Only the top is clamped, so 150 percent becomes 1; GetPercent truncates, so 0.555 reads
		// back as 55.
		if (this.value > 1f) {
			this.value = 1f;
		}

		this.frontend.fillAmount = this.value;
	}

	public void AddPercent(float percent) {
		this.value += percent / 100f;

		if (this.value > 1f) {
			this.value = 1f;
		}

		this.frontend.fillAmount = this.value;
	}

	public int GetPercent() {
		return (int)(this.value * 100f);
	}

	public bool IfFull() {
		return this.value >= 1f;
	}

	public void Destroy() {
		Destroy(this.gameObject);
	}
}
