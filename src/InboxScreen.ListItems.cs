using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The other half of InboxScreen: drawing the message rows.
/// </summary>
public partial class InboxScreen
{
    /// <summary>
    /// Makes one row a frame for each message, adds it to the scroll list and queues each sender's
    /// picture once for fetching; calls listDrawCompletedCallback when all are drawn.
    /// </summary>
    private IEnumerator UpdateListItemsAndRedraw(Action listDrawCompletedCallback)
    {
        if (messages != null)
        {
            foreach (BribetiaMessage message in messages)
            {
                InboxMessageListItem item = InstantiateUtility.Instantiate<InboxMessageListItem>(inboxRowPrefab, true);
                item.SetMessage(message);
                UIListItemContainer container = item.GetComponent<UIListItemContainer>();
                if (container != null)
                {
                    inboxScrollList.AddItem(container);
                }
                _listItems.Add(item);
                // Shows the cached picture, or the fallback until the fetch brings it.
                item.SetImage(message.sender);
                if (!string.IsNullOrEmpty(message.sender) && !string.IsNullOrEmpty(message.image)
                    && !item.HasCachedImage(message.sender) && !inQueue.Contains(message.sender))
                {
                    inQueue.Add(message.sender);
                    imagesToFetch.Enqueue(new ImageFetchJob<InboxMessageListItem>(message.image, message.sender, item));
                }
                yield return new WaitForEndOfFrame();
            }
        }
        inboxScrollList.RepositionItems();
        if (listDrawCompletedCallback != null)
        {
            listDrawCompletedCallback();
        }
    }
}
