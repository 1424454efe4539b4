/*
 * An empty GameNode subclass whose behaviour all comes from GameNode.
 */
using Fenmetro;
using MiniJSON;
using UnityEngine;

public class LevelQuests : GameNode
{ }
