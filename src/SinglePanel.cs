/*
 * Keeps at most one panel open at a time through the shared static currentObj. Cursor lock, cursor
 * visibility and GameManager input reading are set to match the panel last shown or hidden.
 * TransEnable flips a panel by its active flag. Show and Hide first deactivate any other tracked
 * panel, and HideCurrent closes the tracked one on a timeout.
 */
using UnityEngine;

public class SinglePanel {
    private static GameObject currentObj;

    public static void TransEnable(GameObject obj) {
        if (obj.activeSelf) {
            Hide(obj);
        } else {
            Show(obj);
        }
    }

    /// <summary>
    /// 点击显示
    /// </summary>
    public static void Show(GameObject obj) {
        if (currentObj != null) {
            // Showing the panel that is already open does nothing; showing a different one first
            // closes the previous panel.
            if (currentObj == obj) {
                if (currentObj.activeSelf) {
                    return;
                }
            } else {
                currentObj.SetActive(false);
            }
        }
        currentObj = obj;
        currentObj.SetActive(true);
        if (currentObj != null) {
            // Names are matched with the (Clone) suffix given to instantiated prefabs. These
            // panels free the cursor and stop game input; all others lock the cursor and resume
            // input.
            if (currentObj.name == "SettingPanel(Clone)" ||
                currentObj.name == "StandSupplyItem2023RMUL(Clone)" ||
                currentObj.name == "HeroSupplyItem2021(Clone)" ||
                currentObj.name == "MapPanel(Clone)" ||
                currentObj.name == "GMCodeItem(Clone)") {
                // 显示光标
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
                GameManager.Instance.bReadUserInput = false;
            } else {
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
                GameManager.Instance.bReadUserInput = true;
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
            }

        }
    }
    /// <summary>
    /// 点击关闭
    /// </summary>
    public static void Hide(GameObject obj) {
        // Input reading is restored before the early return, so even a hide that changes nothing
        // resumes it.
        GameManager.Instance.bReadUserInput = true;
        if (currentObj != null) {
            if (currentObj == obj) {
                if (!currentObj.activeSelf) {
                    return;
                }
            } else {
                currentObj.SetActive(false);
            }
        }
        currentObj = obj;
        currentObj.SetActive(false);
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    /// <summary>
    /// 超时关闭当前选项
    /// </summary>
    public static void HideCurrent() {
        if (currentObj != null) {
            currentObj.SetActive(false);
        }
        GameManager.Instance.bReadUserInput = true;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }
}
