/*
 * Declares two deer states, a boosted one and a normal one.
 */
using UnityEngine;

enum DeerState
{
	STATE_BOOST,
	STATE_NORMAL
}
