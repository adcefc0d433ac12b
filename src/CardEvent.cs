/*
 * Serializable UnityEvent carrying an int; CardController invokes it with the confirmed direction.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable] public class CardEvent : UnityEvent<int> { }
