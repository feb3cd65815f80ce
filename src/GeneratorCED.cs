/*
 * Marks its cell as a generator and can hold a queue of predefined colors, parsed from a
 * comma-separated string of color ids and read in order through a cursor. Callers check
 * HasPredefinedColors before taking or peeking a color. SaveToObject writes the same id string and
 * the current cursor back, so Init can restore a queue that was partly used.
 */
using System;
using System.Collections.Generic;

public class GeneratorCED : BaseCellElementData
{
    private bool _canGenerateRunes;
    private List<ColorLibItem> _predefinedColors;
    private int _nextPredefinedColorIndex;

    public GeneratorCED()
    {
      
    }

    public override void Init(CellData parentCell, FieldData field, CEDParamStruct param)
    {
        base.Init(parentCell, field, param);
        _parentCell.hasGenerator = true;
        _parentCell.generator = this;
        
        _canGenerateRunes = param.generatesRunes > 0;
        // -1 is the cursor value kept when no predefined list is given.
        _nextPredefinedColorIndex = -1;
        
        string predefinedColors = param.predefinedColors;

        if (!String.IsNullOrEmpty(predefinedColors))
        {
            string[] divided = predefinedColors.Split(','); 
            if(divided.Length > 0)
            {
                _predefinedColors = new List<ColorLibItem>();

                for (int i = 0; i < divided.Length; i++)
                {
                    // Int32.Parse throws on non-numeric text; an id the color library returns null
                    // for is rejected just below, naming the offending text.
                    _predefinedColors.Add(ColorLibrary.Instance.GetItem(Int32.Parse(divided[i])));
                    if (_predefinedColors[i] == null)
                    {
                        throw new Exception("Bad color ID " + divided[i]);
                    }
                }

                // The cursor resumes from saved data; e.g. ids "3,5" with predefIndex 1 make the
                // next color the item with id 5.
                _nextPredefinedColorIndex = param.predefIndex;
            }
        }
    }    
    
    public bool HasPredefinedColors
    {
        get { return _predefinedColors != null && _nextPredefinedColorIndex < _predefinedColors.Count; }
    }    
    
    public ColorLibItem GetNextPredefinedColor()
    {
        // Post-increment: with cursor 0 this returns item 0 and leaves the cursor at 1; once the
        // cursor passes the last item, HasPredefinedColors turns false.
        _nextPredefinedColorIndex++;
        return _predefinedColors[_nextPredefinedColorIndex - 1];
    }

    public CellData ParentCell
    {
        get { return _parentCell; }
    }
    
    public ColorLibItem PeekAtNextPredefinedColor()
    {
        // Reads at the cursor without advancing it, so the cursor must be inside the list.
        return _predefinedColors[_nextPredefinedColorIndex];
    }
    
    public bool CanGenerateRunes
    {
        get { return _canGenerateRunes; }
    }
    
    public override CEDParamStruct SaveToObject()
    {
        // Null is kept when there is no list, so on reload the IsNullOrEmpty check skips parsing.
        string predefinedColors = null;
        
        if(_predefinedColors != null)
        {
            predefinedColors = String.Empty;
            for (int idxColor = 0; idxColor < _predefinedColors.Count; idxColor++)
            {
                predefinedColors += _predefinedColors[idxColor].id;

                if (idxColor != _predefinedColors.Count - 1)
                {
                    predefinedColors += ","; 
                }
            }
        }

        var result = new CEDParamStruct
        {
            id = _libItem.id,
            generatesRunes = _canGenerateRunes ? 1 : 0,
            predefinedColors = predefinedColors,
            predefIndex = _nextPredefinedColorIndex
        };
        return result;
    }
}
