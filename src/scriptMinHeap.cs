using UnityEngine;
using Obfuscar;

/// <summary>
/// A sorted singly linked list through m_next rather than an array heap: Add is linear and
/// ExtractFirst is constant time.
/// </summary>
public class scriptMinHeap
{
    scriptMapNode m_head;
    
    // Reset
    [Obfuscate]
    public void Reset()
    {
        m_head = null;
    }

    // IsEmpty():
    [Obfuscate]
    public bool IsEmpty()
    {
        return m_head == null;
    }
    
    // Add(), add a new value to a min heap:
    [Obfuscate]
    public void Add(scriptMapNode node)
    {        
        if (m_head == null)
        {
            m_head = node;
            return;
        }
        
        // Ties go ahead of the head, but inside the list a new node goes after nodes of equal m_f.
        if (node.m_f <= m_head.m_f)
        {
            node.m_next = m_head;
            m_head = node;
        }
        else
        {
            scriptMapNode n = m_head;
            while (n.m_next != null && n.m_next.m_f < node.m_f)
                n = n.m_next;

            node.m_next = n.m_next;
            n.m_next = node;
        }
    }
    
    // ExtractFirst(), returns the first (minimum) value in the min heap and removes it:
    [Obfuscate]
    public scriptMapNode ExtractFirst()
    {
        // Extract the best from the heap:
        scriptMapNode extractedNode = m_head;
        // The caller must check IsEmpty first; on an empty list m_head is null and this throws.
        m_head = m_head.m_next;

        return extractedNode;
    }
}
