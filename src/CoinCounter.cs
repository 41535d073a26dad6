/*
 * Shows a coin count: assigning Count writes the number into CounterText.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinCounter : MonoBehaviour
{
	public Text CounterText;
	public int Count { set { CounterText.text = string.Format("{0}", value); } }
}
