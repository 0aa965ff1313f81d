/*
 * The host's part, in place of Unity's scene: it builds the "UI Root" with its "Common" and
 * "Modal" panels, gives the server stand-in a few accounts, adds LGApplication and runs the frame
 * loop. Each line typed is handled: "esc" presses Escape, "quit" ends; after each the scene stack
 * and the visible UI tree are printed. The program ends when the game calls Application.Quit.
 */
using System;
using UnityEngine;
using SELSALIO.Apis.V1;

public static class Program
{
	static void Main()
	{
		LGServer.addAccount(1, "me", 0, true);
		LGServer.addAccount(2, "anna", 3, true);
		LGServer.addAccount(3, "boris", 2, false);
		LGServer.addAccount(4, "vera", 1, true);
		LGServer.signIn(1);
		sceneRoot();

		Host.frame(60);
		print();
		string line;
		while (!Application.quitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line == "quit")
				break;
			if (line == "esc")
				Host.keyDown(KeyCode.Escape);
			else if (line.Length > 0)
				Console.WriteLine("type esc or quit");
			Host.frame(60);
			print();
		}
		if (Application.quitRequested)
			Console.WriteLine("Application.Quit: the program ends");
	}

	/// <summary>Builds the scene's "UI Root" with its "Common" and "Modal" panels and adds LGApplication.</summary>
	public static GameObject sceneRoot()
	{
		GameObject root = new GameObject("UI Root");
		UIRoot ui = root.AddComponent<UIRoot>();
		ui.manualWidth = 1280;
		ui.manualHeight = 720;
		new GameObject("Common").AddComponent<UIPanel>().transform.parent = root.transform;
		GameObject modal = new GameObject("Modal");
		modal.AddComponent<UIPanel>().depth = 100;
		modal.transform.parent = root.transform;
		root.AddComponent<LGApplication>();
		return root;
	}

	static void print()
	{
		var nav = LGApplication.app().navigator();
		Console.Write("scenes:");
		for (int i = 0; i < nav.sceneCount(); i++)
			Console.Write(" " + nav.sceneAt(i).gameObject.name);
		Console.WriteLine("  (current: " + (nav.sceneTail() != null ? nav.sceneTail().gameObject.name : "none") + ")");
		foreach (GameObject g in Host.roots())
			print(g.transform, "");
	}

	static void print(Transform t, string indent)
	{
		if (!t.gameObject.activeInHierarchy)
			return;
		UILabel label = t.GetComponent<UILabel>();
		Console.WriteLine(indent + t.name + (label != null ? " \"" + label.text + "\"" : ""));
		for (int i = 0; i < t.childCount; i++)
			print(t.GetChild(i), indent + "  ");
	}
}
