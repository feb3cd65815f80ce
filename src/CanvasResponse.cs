/*
 * Nested classes mirror the reply path data.swf.flashvars._game.game, so a canvas reply yields
 * apiUrl, staticUrl, pid and the browser family, major and minor, all as strings. Each level is
 * its own [Serializable] class because Unity's serializer fills a nested field only when its type
 * is serializable. Each field's name must match its reply key, so renaming one leaves it unfilled.
 */
using System;
using UnityEngine;

[Serializable]
public class CanvasResponse
{
    public Data data;
    [Serializable]
    public class Data
    {
        public Swf swf;
        [Serializable]
        public class Swf
        {
            public Flashvars flashvars;
            [Serializable]
            public class Flashvars
            {
                public CanvasGame _game;
                [Serializable]
                public class CanvasGame
                {
                    public CanvasGameGame game;
                    [Serializable]
                    public class CanvasGameGame
                    {
                        public string apiUrl;
                        public string staticUrl;
                        public string pid;
                        public Browser browser;
                        [Serializable]
                        public class Browser
                        {
                            public string family;
                            public string major;
                            public string minor;
                        }
                    }
                }
            }
        }
    }
}
