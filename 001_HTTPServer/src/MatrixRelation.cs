/*
 * Keeps a square grid of TaskRelation objects, one for each ordered pair of tasks, each built with
 * the default damper in effect when the grid is allocated. SetNumTasks allocates a new grid and
 * drops all earlier relations. GetDamper reads the blend damper for in-range pairs and the
 * transit-set dampers when an index exceeds the task count.
 */
using UnityEngine;

public class MatrixRelation
{

    private TaskRelation[,] m_matrix;
    private int m_numTasks;

    private float m_defDamper = 1f;

    public MatrixRelation(int numTasks, float defDamper)
    {
        // The damper has to be set first because AllocateMatrix passes it to every new relation.
        // Changing it later leaves existing relations as they are.
        SetDefaultDamper(defDamper);
        SetNumTasks(numTasks);
    }

    private TaskRelation[,] AllocateMatrix(int size)
    {
        TaskRelation[,] matrix = new TaskRelation[size, size];

        for (int i = 0; i < size; i++)
        {
            for (int j = 0; j < size; j++)
            {
                matrix[i, j] = new TaskRelation(m_defDamper);
            }
        }
        return matrix;
    }

    public float GetDamper(int from, int to)
    {
        if (from > m_numTasks)
        {
            // The index is remapped by subtracting the task count and the other index: with 5
            // tasks, from 8 and to 1 reads the end damper of relation [2, 1].
            from = from - m_numTasks - to; 
            return m_matrix[from, to].GetTransitSet().m_damperEnd;
        }
        else if (to > m_numTasks)
        {
            to = to - m_numTasks - from;
            return m_matrix[from, to].GetTransitSet().m_damperBegin;            
        }

        return m_matrix[from, to].GetBlend().m_damper;
    }

    public float GetDefaultDamper()
    {
        return m_defDamper;
    }

    public int GetNumTasks()
    {
        return m_numTasks;
    }

    public TaskRelation GetRelation(int from, int to)
    {
        return m_matrix[from, to];
    }
    
    public void SetDefaultDamper(float defDamper)
    {
        m_defDamper = defDamper;
    }

    public void SetNumTasks(int numTask)
    {
        m_matrix = AllocateMatrix(m_numTasks = numTask);
    }
}
