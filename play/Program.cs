// The engine's part: builds the scene, then runs frames with the keys typed on each line.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// A seed argument makes the random rolls repeat from run to run. int.Parse throws if the argument
// is not a whole number.
if(args.Length > 0)
	UnityEngine.Random.InitState(int.Parse(args[0]));

Scene.Build();
Console.WriteLine("Type the keys to hold (w a s d, arrows, space, leftshift, alpha1-9, escape, return) and a number of frames.");

string line;
// Each input line is one command, and the end of input (a null line) ends the run.
while((line = Console.ReadLine()) != null)
{
	var keys = new List<KeyCode>();
	// A line with no number runs 30 frames, which is one second at the fixed 1/30 step. A later
	// number replaces an earlier one, so "w 10 5" runs 5 frames.
	int iFrames = 30;
	string unknown = null;
	foreach(string word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
	{
		if(int.TryParse(word, out int n))
			iFrames = n;
		else if(Enum.TryParse(word, true, out KeyCode key))
			keys.Add(key);
		else
			unknown = word;
	}
	// One unknown word rejects the whole line: no frames run, and the keys from the last accepted
	// line stay held.
	if(unknown != null)
	{
		Console.WriteLine("not a key: " + unknown);
		continue;
	}

	// SetKeys clears last frame's keys, so every key on the line counts as newly pressed in the
	// first frame.
	Input.SetKeys(keys);
	for(int i=0; i< iFrames; ++i)
		PlayerLoop.Step(1.0f / 30.0f);

	LDPlayer player = GameManager.playerObject.GetComponent<LDPlayer>();
	Console.WriteLine($"wave {GameManager.theWaveManager.iWaveNum} {GameManager.GetGameState()}{(GameManager.theShoppingMenu.bActive ? " shop" : "")}"
		+ $" | souls {GameManager.CurrentSouls} hype {GameManager.CurrentHype} threat {GameManager.CurrentThreat}"
		+ $" | health {player.iHealth}/{player.CurrentMaxHealth} wand {player.iCurrentWandRank} doors {GameManager.theWaveManager.NumDoors()}"
		+ $" | enemies {Count(EAllegiance.enemy)} allies {Count(EAllegiance.friendly)}"
		+ " | treasure " + string.Join(" ", Enum.GetValues<ETreasureType>().Select(t => t + ":" + GameManager.TreasureTypeCount[(int)t]))
		+ " | at " + (Vector2)player.transform.position);
}

// creatures of a side by kind, "fighter:3 ranger:1"
static string Count(EAllegiance side) => string.Join(" ", GameManager.creaturesInRoom
	.Where(c => c.GetComponent<LDCreatureAI_Base>().MyAllegiance == side)
	.GroupBy(c => c.name.Split('_').Last().Replace("(Clone)", ""))
	.Select(g => g.Key + ":" + g.Count()).DefaultIfEmpty("none"));
