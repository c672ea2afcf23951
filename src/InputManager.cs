/*
 * Hands out input controllers from a lazily built pool: desktop gets two keyboard profiles and
 * mobile gets one touch controller. GetNextAvailableController moves a controller from the
 * available list to the used list, and ReleaseController moves it back. Each frame, Update
 * advances only the controllers currently in use. The lists are static, so every caller and every
 * InputManager component shares one pool.
 */
using System.Collections;
using UnityEngine;

public class InputManager : MonoBehaviour
{
    static bool ms_Initialized = false;

    static ArrayList ms_Controllers;
    static ArrayList ms_UsedControllers;

    /// <summary>
    /// Runs on the first call to any accessor or the first Update, not at load, so
    /// Application.isMobilePlatform is read at runtime.
    /// </summary>
    private static void InitInputs()			// This has to be called dynamically at runtime.
    {
        if (ms_Initialized)
        {
            return;
        }

        ms_Controllers = new ArrayList();
        ms_UsedControllers = new ArrayList();

        if (Application.isMobilePlatform)
        {
            // Touch controller for mobile games.
            TouchControllerInfo tInfo = new TouchControllerInfo();
            ms_Controllers.Add(tInfo);
        }
        else
        {
            // Keyboard 1 profile.
            StandardControllerInfo kb1 = new StandardControllerInfo();
            kb1.m_LeftAxis = new KeyboardAxisFilter("keyboard1_x", "keyboard1_y");
            kb1.m_ActionButtons[0] = "space";
            kb1.m_ActionButtons[1] = "enter";
            ms_Controllers.Add(kb1);

            // Keyboard 2 profile.
            StandardControllerInfo kb2 = new StandardControllerInfo();
            kb2.m_LeftAxis = new KeyboardAxisFilter("keyboard2_x", "keyboard2_y");
            kb2.m_ActionButtons[0] = "space";
            kb2.m_ActionButtons[1] = "e";
            ms_Controllers.Add(kb2);
        }

        ms_Initialized = true;
    }

    public static int GetNumAvailableControllers()
    {
        InitInputs();

        return ms_Controllers.Count;
    }

    public static ControllerInfo GetNextAvailableController()
    {
        InitInputs();

        // Controllers are handed out in list order, so the first caller gets the first keyboard
        // profile. When none are left, the call logs an error and returns null.
        if (ms_Controllers.Count > 0)
        {
            ControllerInfo controller = (ControllerInfo)ms_Controllers[0];
            ms_Controllers.RemoveAt(0);
            ms_UsedControllers.Add(controller);

            return (controller);
        }

        Debug.LogError("InputManager.GetNextAvailableController: no controller available.");

        return (null);
    }

    public static void ReleaseController(ControllerInfo controller)
    {
        // Before initialisation the lists do not exist, so a release is ignored.
        if (!ms_Initialized)
        {
            return;
        }

        // Inserting at the front makes a released controller the next one handed out.
        ms_Controllers.Insert(0, controller);
        ms_UsedControllers.Remove(controller);
    }

    void Update()
    {
        InitInputs();
        // Update the state of all used controllers.
        foreach (ControllerInfo controller in ms_UsedControllers)
        {
            controller.Update(Time.deltaTime);
        }
    }
}
