/*
 * Attaches a Chat record to a chat item's game object.
 */
using UnityEngine;

class ChatItemContainer : MonoBehaviour
{
    public Chat m_chat;

}
