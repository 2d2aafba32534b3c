/*
 * Holds one rank's level templates for GameManager to shuffle and deal.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LevelTemplateData
{
	public List<Transform> levelTemplates;
}
