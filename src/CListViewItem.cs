/*
 * Holds an integer index together with a GameObject reference and has no behaviour.
 */
using UnityEngine;
public class CListViewItem {

    public int m_Index;
    public GameObject m_GameObject;
}
