/*
 * An empty component that only marks a game object as a coin.
 */
using UnityEngine;

public class Coin : MonoBehaviour {
}
