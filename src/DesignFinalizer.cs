/*
 * Runs the end-of-design step. Construction opens the design end window with the house editor's
 * cancel and confirm handlers. MakePhotos then captures world photos on a coroutine hosted by
 * MainBehavior. Only one capture runs at a time: a new request stops the previous one and replaces
 * its callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;
using Client;
using AssemblyCSharp;

public class DesignFinalizer
{
    private BaseSceneGUI _gui;
    private WorldView _worldView;
    private Coroutine _photosCoroutine;
    private Action<List<Texture2D>, List<byte[]>> _onMakePhotosComplete;

    public DesignFinalizer(BaseSceneGUI gui, WorldView world)
    {
        _gui = gui;
        _worldView = world;

        WindowsManager.Instance.ShowDesignEndWindow(this, HouseEditorSceneManager.instance.OnDesignFinalizeCanceled, HouseEditorSceneManager.instance.OnDesignFinalizeConfirmed);
    }

    /// <summary>
    /// Stops a capture in progress without invoking its callback.
    /// </summary>
    public void ClearPhotosCoroutine()
    {
        if (null != _photosCoroutine)
        {
            MainBehavior.Instance.StopCoroutine(_photosCoroutine);
        }

        _photosCoroutine = null;
    }

    public void MakePhotos(Action<List<Texture2D>, List<byte[]>> onMakePhotosComplete)
    {
        _onMakePhotosComplete = onMakePhotosComplete;

        ClearPhotosCoroutine();

        _photosCoroutine = MainBehavior.Instance.StartCoroutine(MakePhotos());
    }

    IEnumerator MakePhotos()
    {
        List<Texture2D> previews = new List<Texture2D>();
        List<byte[]> photosBytes = new List<byte[]>();

        // Waits for WorldView.MakePhotos to fill both lists; the previews and raw bytes are passed
        // to the callback in the order they were filled.
        yield return _worldView.MakePhotos(previews, photosBytes);

        _photosCoroutine = null;

        if (null != _onMakePhotosComplete)
        {
            _onMakePhotosComplete(previews, photosBytes);
        }

        _onMakePhotosComplete = null;
    }
}
