/*
 * Keeps one lazily created registry of menus and switches between them by name. Setting
 * ActiveMenu, if the tutorial allows it or the target is "MenuGame", and the manager is enabled,
 * pushes the current name onto a back stack and hides the current menu. FinishChangeMenu then
 * shows the next menu and raises EndSwitchMenu. NavigateBack uses the menu's own BackMenu if it
 * has one, and otherwise pops that history.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CydeRio;

public class MenuManager
{
	
	private static MenuManager s_instance = null;
	public static MenuManager Instance
	{
		get
		{
			if(s_instance == null)
			{
				s_instance = new MenuManager();
			}
			return s_instance;
		}
	}
	
	
	private Menu m_activeMenuObject;
	private MenuStatus m_state = MenuStatus.Enabled;	
	private List<Menu> m_menus = new List<Menu>();
	private Stack<string> m_backStack = new Stack<string>();
	string nextMenu;
	
	internal System.Action EndSwitchMenu;
	
	
	private string activeMenu;
	public string ActiveMenu
	{
		get
		{
			return activeMenu;
		}
		set
		{
			if (activeMenu != value)
			{
				if(Services.TutorialManager.CheckCommandState(TutorialCommand.ChangeMenu) || "MenuGame".Equals(value) == true)
				{
					if(m_state == MenuStatus.Enabled)
					{
						m_backStack.Push(activeMenu);
						nextMenu = value;
						
						// FinishChangeMenu is passed to Hide as the step that completes the
						// switch; with no current menu it runs directly.
						if (m_activeMenuObject != null) m_activeMenuObject.Hide(this.FinishChangeMenu);
						else FinishChangeMenu();
						
						Services.TutorialManager.SignalCommand(TutorialCommand.ChangeMenu, value);
					}
				}
			}
		}
	}
	
	private string m_targetMenu;
	public void SetTargetMenu(string target){
		m_targetMenu = target;
	}
	
	
	public Menu GetActiveMenu()
	{
		return GetMenu(activeMenu);
	}
	
	public Menu GetMenu(string Key)
	{
		foreach(Menu child in m_menus)
		{
			if(child.name == Key)
			{
				return child;
			}
		}
		return null;
	}
	

	private void FinishChangeMenu()
	{
		Menu menu = GetMenu(nextMenu);
		activeMenu = nextMenu;
		m_activeMenuObject = menu;
		m_activeMenuObject.Show();
		nextMenu = String.Empty;
		
		if (EndSwitchMenu != null) EndSwitchMenu();
	}
	
	public void RegisterMenu(Menu menu)
	{
		m_menus.Add(menu);
		menu.gameObject.SetActive(false);
		// A menu becomes active if it is the first start menu and no target is set, or if its name
		// matches a target set earlier by SetTargetMenu.
		if( (m_activeMenuObject == null && menu.IsStartMenu && string.IsNullOrEmpty(m_targetMenu) )|| menu.name == m_targetMenu)
		{
			ActiveMenu = menu.name;
			// Clears the name pushed while switching, so the first menu has no history.
			m_backStack.Clear();
			m_targetMenu = string.Empty;
		}
	}
	public void UnRegisterMenu(Menu menu)
	{
		m_menus.Remove(menu);
		if(m_activeMenuObject == menu)
		{
			m_activeMenuObject = null;
			activeMenu = string.Empty;
		}
	}
	
	public void NavigateBack()
	{
		if(m_activeMenuObject != null && m_activeMenuObject.BackMenu != string.Empty)
		{
			ActiveMenu = m_activeMenuObject.BackMenu;
			// The menu just left was pushed during the switch; clearing removes it, so the pop
			// below is skipped.
			m_backStack.Clear();
		}
		
		if(m_backStack.Count > 0)
		{
			string target = m_backStack.Pop();
			// Example: stack [A, B] with B on top and C active; popping B leaves 1, switching
			// pushes C to make 2, so C is popped and [A] remains. If the switch is refused,
			// nothing is pushed.
			int count = m_backStack.Count;
			ActiveMenu = target;
			// Going back does not push the menu being left, so older history stays reachable.
			if(m_backStack.Count > count) m_backStack.Pop();
		}
	}
}
