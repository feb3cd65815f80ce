/*
 * Validates a loaded house scene's layout and collects the objects other code switches at runtime:
 * the root, the main light, full walls that can be hidden, and the cameras. Init must run before
 * the other methods, and its steps run in order because each later step searches under the root
 * found first. A missing or malformed part throws an exception whose message names the expected
 * path. Cameras are left inactive and disabled, with the global camera exposed as MainCamera and
 * also placed first in PhotoCameras.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;

public class HouseController
{
    private GameObject _root;

    private Light _light;

    private List<GameObject> _hidableWalls;

    private Camera _mainCamera;

    private List<Camera> _photoCameras;

    public Camera MainCamera => _mainCamera;
    public List<Camera> PhotoCameras => _photoCameras;

    public void Init()
    {
        InitRoot();
        InitLight();
        InitHideableWalls();
        InitCameras();
    }

    private void InitRoot()
    {
        Scene currentHouseScene = Main.Instance.sceneController.GetCurrentHouseScene();
        // The house scene must contain exactly one root object, and it must be named root.
        if (currentHouseScene.rootCount != 1)
        {
            // Throws, so the lines after it are not reached on bad content.
            ThrowHouseContentError("house scene must have exactly 1 root object!");
        }

        _root = currentHouseScene.GetRootGameObjects()[0];

        if (_root.name != "root")
        {
            ThrowHouseContentError("object 'root' is not found!");
        }
    }

    private void InitLight()
    {
        Transform lightsTransform = GetChildTransformByNameWithCheck(_root.transform, "lights", "root");
        Transform light_0_Transform = GetChildTransformByNameWithCheck(lightsTransform, "light_0", "root/lights");

        _light = light_0_Transform.GetComponent<Light>();
        if (_light == null)
        {
            ThrowHouseContentError("object 'root/lights/light_0' has not Light component!");
        }
    }

    private void InitHideableWalls()
    {
        _hidableWalls = new List<GameObject>();
        // Walls are gathered from both the unlit and pbr branches, so walls under both are toggled
        // together.
        FindAndAddHidableWalls("unlit");
        FindAndAddHidableWalls("pbr");
    }

    private void FindAndAddHidableWalls(string sourceObjectName)
    {
        Transform sourceTransform = GetChildTransformByNameWithCheck(_root.transform, sourceObjectName, "root");

        FindAndAddHidableWalls(sourceTransform);
    }

    private void FindAndAddHidableWalls(Transform sourceTransform)
    {
        // A matching node is added whole and its children are not searched; any other node is
        // searched depth first.
        if (sourceTransform.CompareTag("wall") && sourceTransform.name == "full")
        {
            _hidableWalls.Add(sourceTransform.gameObject);
        }
        else
        {
            for (int i = 0, c = sourceTransform.childCount; i < c; i++)
            {
                FindAndAddHidableWalls(sourceTransform.GetChild(i));
            }
        }
    }

    private void InitCameras()
    {
        // A shader level below 30 turns off post-processing on every camera found.
        bool mobileShaderLevel = SystemInfo.graphicsShaderLevel < 30;

        _photoCameras = new List<Camera>();
        Transform camerasRootTransform = GetChildTransformByNameWithCheck(_root.transform, "cameras", "root");
        for (int i = 0; i < camerasRootTransform.childCount; i++)
        {
            Camera cameraComponent = camerasRootTransform.GetChild(i).GetComponent<Camera>();
            // Children without a Camera are skipped without error.
            if (cameraComponent == null) continue;
            
            LayerMask cullingMask = cameraComponent.cullingMask;
            cullingMask &= ~(1 << LayerMask.NameToLayer("UI")); // снимаем слой "UI"
            cameraComponent.cullingMask = cullingMask;
            
            PostProcessingBehaviour cameraPPB = cameraComponent.GetComponent<PostProcessingBehaviour>();
            if (cameraPPB == null)
            {
                ThrowHouseContentError("camera '" + cameraComponent.name + "' must have PostProcessingBehaviour!");
            }

            // Exactly one child may be named global_camera; a second one throws.
            if (cameraComponent.name == "global_camera")
            {
                if (_mainCamera != null)
                {
                    ThrowHouseContentError("duplicate 'root/cameras/global_camera' found!");
                }
                _mainCamera = cameraComponent;
            }
            else
            {
                _photoCameras.Add(cameraComponent);
            }

            // Left inactive and disabled; RenderManager renders them on demand by activating them
            // briefly.
            cameraComponent.gameObject.SetActive(false);
            cameraComponent.enabled = false;
            cameraComponent.allowHDR = false;
            cameraComponent.allowMSAA = false;

            if (mobileShaderLevel)
            {
                cameraPPB.enabled = false;
            }
        }

        if (_mainCamera == null)
        {
            ThrowHouseContentError("camera 'root/cameras/global_camera' is not found!");
        }

        // The global camera goes in at index 0, so with two other cameras the list holds three
        // entries.
        _photoCameras.Insert(0, _mainCamera);
    }

    private Transform GetChildTransformByNameWithCheck(Transform sourceTransform, string childName, string sourcePath)
    {
        // Find matches a direct child by name; sourcePath only builds the message, e.g.
        // 'root/lights' and 'light_0' give "object 'root/lights/light_0' is not found!".
        Transform result = sourceTransform.Find(childName);
        if (result == null)
        {
            ThrowHouseContentError("object '" + sourcePath + "/" + childName + "' is not found!");
        }

        return result;
    }

    private void ThrowHouseContentError(string msg)
    {
        // Every content error carries this prefix.
        throw new Exception("house content error! " + msg);
    }

    public void SetRootActive(bool value)
    {
        _root.SetActive(value);
    }

    public void SetLightShadows(LightShadows lightShadows)
    {
        _light.shadows = lightShadows;
    }

    public void SetHidableWallsActive(bool value)
    {
        // Affects every wall collected by InitHideableWalls.
        foreach (var wall in _hidableWalls)
        {
            wall.SetActive(value);
        }
    }
}
