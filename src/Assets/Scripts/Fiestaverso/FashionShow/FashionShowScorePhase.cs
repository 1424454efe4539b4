/*
 * Declares the fashion show's score phase, taking all behaviour from ScorePhase.
 */
using UnityEngine;

public class FashionShowScorePhase : ScorePhase
{
}
