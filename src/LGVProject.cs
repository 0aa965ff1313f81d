/*
 * Shows an application logo texture looked up by number on a prefab background. The number is
 * stored first and applied once onStart has found the ProjectImg child. Calling setProject before
 * or after start therefore gives the same result.
 */
using UnityEngine;
using SELSALIO.Common;
using LG.Models;

/// <summary>
/// Класс, реализующий виджет проекта
/// Виджет состоит из фона и логотипа приложения
/// </summary>
public class LGVProject : LGVObject
{
	/// <summary>
	/// Виджет логотипа приложения
	/// </summary>
	protected UITexture m_tex = null;


	/// <summary>
	/// Id логотипа приложения
	/// </summary>
	protected int m_projectId = 0;

	protected LGVProject() { }
	//------------------------------
	static public LGVProject attachToObject(UIWidget widg)
	{
		return widg.gameObject.AddComponent<LGVProject> ();
	}
	//-------------------------------
	/// <summary>
	/// Создать виджет логотипа приложения
	/// </summary>
	/// <param name="parent">Родитель</param>
	/// <returns></returns>
	static public LGVProject project(UIWidget parent)
	{
		Object obj = Resources.Load(LGApplication.getPathToPrefab("User/LGVProject"));
		GameObject ng = NGUITools.AddChild(parent.gameObject, obj as GameObject);
		LGVProject fl = ng.GetComponent<LGVProject>();
		UIWidget uiw = ng.GetComponent<UIWidget>();
		uiw.width = parent.width;
		uiw.height = parent.height;
		return fl;
	}


	/// <summary>
	/// Установить логотип приложения
	/// </summary>
	/// <param name="p">Номер логотипа приложения</param>
	public void setProject(int p)
	{
		m_projectId = p;
		// Before onStart m_tex is null, so only the number is stored; onStart applies it.
		if(m_tex)
		{
			Texture t = LGCommon.projectById(p);
			// An unknown number leaves the previous texture in place instead of clearing it.
			if(t != null)
				m_tex.mainTexture = t;
		}
	}
	//---------------------------------
	public override void onStart()
	{
		m_tex = find<UITexture>("ProjectImg");
		setProject(m_projectId);
	}
}
