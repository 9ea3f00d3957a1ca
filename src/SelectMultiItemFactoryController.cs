using UnityEngine;

/// <summary>
/// Makes the count dialog for an operation: each call replaces the last dialog with a fresh copy
/// of the operation's template, so no handler of an earlier use survives.
/// </summary>
public class SelectMultiItemFactoryController : UIControllerBase
{
    public enum OperationType
    {
        UseItem,
        BuyItem,
    }

    [AutoBind]
    public SelectMultiItemUIController UseItemUISource;
    [AutoBind]
    public SelectMultiItemUIController BuyItemUISource;

    private SelectMultiItemUIController _current;

    void Awake()
    {
        UseItemUISource.gameObject.SetActive(false);
        BuyItemUISource.gameObject.SetActive(false);
    }

    public SelectMultiItemUIController GetSelectUIControllerByType(OperationType type)
    {
        if (_current != null)
        {
            Destroy(_current.gameObject);
        }
        SelectMultiItemUIController source = type == OperationType.UseItem ? UseItemUISource : BuyItemUISource;
        GameObject go = NGUITools.AddChild(source.transform.parent.gameObject, source.gameObject);
        go.name = source.name.Replace("Source", string.Empty);
        go.SetActive(true);
        _current = go.GetComponent<SelectMultiItemUIController>();
        return _current;
    }
}
