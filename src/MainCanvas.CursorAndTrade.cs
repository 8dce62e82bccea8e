/*
 * This code books the money side of land and train trades, builds the line and quad primitives for
 * the rail, map and mouse cursors, and turns key, wheel and mouse-button state into cursor moves,
 * speed changes and zoom steps. Trades go through addFund and add into slots of m_la, m_lAssetsT
 * and the train income tables. The input methods read CanvasEx.m_sbaKey and m_iMouseWheel, use up
 * wheel counts as they act, and set m_bRepaint whenever the view changes. setPrimitiveCursor sizes
 * the map cursor and selection box from m_swa[6], so that value must be set before it runs.
 */
using System;

/// <summary>地図編集画面を管理するキャンバス</summary>
partial class MainCanvas : CanvasEx
{
    /// <summary>毎月支払う資産の追加</summary>
    public void addExpense(int i, int a)
    {
        // The amount is added to m_la[2] and taken off train i's daily, monthly and yearly income
        // totals alike.
        m_la[2] += a;
        Train.m_IncomeD[i] -= a;
        Train.m_IncomeM[i] -= a;
        Train.m_IncomeY[i] -= a;
    }

    /// <summary>
    /// Odd v uses the larger numerator. For s = 1000 an odd v gives 814 and an even v gives 576,
    /// with integer division cutting off the rest. An s of 0 throws DivideByZeroException.
    /// </summary>
    public int advanceTrain_timeRequired(int v, int s)
    {
        int a;
        if ((v & 1) == 1)
        {
            a = 814587 / s;
        }
        else
        {
            a = 576000 / s;
        }

        return a;
    }

    public byte loadResource()
    {
        // The result is the constant 1 whatever readTexture does.
        readTexture();
        byte a = 1;

        return a;
    }

    /// <summary>カーソルの定義</summary>
    public void setPrimitiveCursor()
    {
        // One color for each of the 12 frame segments built below: the outer and inner square get
        // 16777215 and the middle square gets 0.
        int[] frameColor =
        {
            16777215, 16777215, 16777215, 16777215,
            0, 0, 0, 0,
            16777215, 16777215, 16777215, 16777215
        };

        // 線路カーソル
        m_prCursorRA = new PrimitiveEx(4, 2048, 4);
        int[] colorRA = m_prCursorRA.getColorArray();
        for (int n = 0; n < 4; n++)
        {
            colorRA[n] = 16768290;
        }

        // There are four vertical quads of 4 vertices (x, y, z) each, rising from z 0 to 8000. The
        // third and fourth quads repeat the first two planes with the vertex order reversed.
        int[] vertexRA =
        {
            -50, 0, 0, 50, 0, 0, 50, 0, 8000, -50, 0, 8000,
            0, -50, 0, 0, 50, 0, 0, 50, 8000, 0, -50, 8000,
            50, 0, 0, -50, 0, 0, -50, 0, 8000, 50, 0, 8000,
            0, 50, 0, 0, -50, 0, 0, -50, 8000, 0, 50, 8000
        };
        Array.Copy(vertexRA, m_prCursorRA.getVertexArray(), vertexRA.Length);
        m_prCursorRA.setBlendMode(32);
        m_prCursorRA.setTransparency(25f);

        m_prCursorRB = new PrimitiveEx(2, 1024, 1);
        m_prCursorRB.getColorArray()[0] = 16777011;
        int[] vertexRB = { 0, 0, 0, 0, 0, 8000 };
        Array.Copy(vertexRB, m_prCursorRB.getVertexArray(), vertexRB.Length);

        m_prCursorRW = new PrimitiveEx(2, 2048, 12);
        // There are 24 vertices, or 12 two-point segments, drawing three concentric squares at z =
        // 1 with half-widths 9, 6 and 3. Segment order matches frameColor.
        int[] vertexRW =
        {
            -9, -9, 1, 9, -9, 1, 9, -9, 1, 9, 9, 1, 9, 9, 1, -9, 9, 1, -9, 9, 1, -9, -9, 1,
            -6, -6, 1, 6, -6, 1, 6, -6, 1, 6, 6, 1, 6, 6, 1, -6, 6, 1, -6, 6, 1, -6, -6, 1,
            -3, -3, 1, 3, -3, 1, 3, -3, 1, 3, 3, 1, 3, 3, 1, -3, 3, 1, -3, 3, 1, -3, -3, 1
        };
        Array.Copy(vertexRW, m_prCursorRW.getVertexArray(), vertexRW.Length);
        Array.Copy(frameColor, m_prCursorRW.getColorArray(), frameColor.Length);

        m_grCursorR = new Group();
        m_grCursorR.addElement(m_prCursorRA);
        m_grCursorR.addElement(m_prCursorRB);
        m_grCursorR.addElement(m_prCursorRW);

        // マップカーソル
        m_prCursorMA = new PrimitiveEx(4, 2048, 4);
        int[] colorMA = m_prCursorMA.getColorArray();
        for (int n = 0; n < 4; n++)
        {
            colorMA[n] = 16768290;
        }

        // This is half of m_swa[6], so the walls frame one cell. For example, m_swa[6] = 100 puts
        // the walls at -50 and 50.
        int e = m_swa[6] / 2;
        int[] vertexMA =
        {
            -e, -e, 0, e, -e, 0, e, -e, 8000, -e, -e, 8000,
            e, -e, 0, e, e, 0, e, e, 8000, e, -e, 8000,
            e, e, 0, -e, e, 0, -e, e, 8000, e, e, 8000,
            -e, e, 0, -e, -e, 0, -e, -e, 8000, -e, e, 8000
        };
        Array.Copy(vertexMA, m_prCursorMA.getVertexArray(), vertexMA.Length);
        m_prCursorMA.setBlendMode(32);
        m_prCursorMA.setTransparency(25f);

        m_prCursorMB = new PrimitiveEx(2, 1024, 4);
        m_prCursorMB.getColorArray()[0] = 16777011;
        int k = m_swa[6] / 2;
        // Four vertical lines, one at each cell corner, each from z 0 to 8000.
        int[] vertexMB =
        {
            -k, -k, 0, -k, -k, 8000,
            k, -k, 0, k, -k, 8000,
            k, k, 0, k, k, 8000,
            -k, k, 0, -k, k, 8000
        };
        Array.Copy(vertexMB, m_prCursorMB.getVertexArray(), vertexMB.Length);

        m_prCursorMW = new PrimitiveEx(2, 2048, 12);
        // These are frames 3 units outside, exactly on, and 3 units inside the cell edge. With
        // m_swa[6] = 100 they are 53, 50 and 47.
        int j = m_swa[6] / 2 + 3;
        int i = m_swa[6] / 2;
        int h = m_swa[6] / 2 - 3;
        int[] vertexMW =
        {
            -j, -j, 1, j, -j, 1, j, -j, 1, j, j, 1, j, j, 1, -j, j, 1, -j, j, 1, -j, -j, 1,
            -i, -i, 1, i, -i, 1, i, -i, 1, i, i, 1, i, i, 1, -i, i, 1, -i, i, 1, -i, -i, 1,
            -h, -h, 1, h, -h, 1, h, -h, 1, h, h, 1, h, h, 1, -h, h, 1, -h, h, 1, -h, -h, 1
        };
        Array.Copy(vertexMW, m_prCursorMW.getVertexArray(), vertexMW.Length);
        Array.Copy(frameColor, m_prCursorMW.getColorArray(), frameColor.Length);

        m_grCursorM = new Group();
        m_grCursorM.addElement(m_prCursorMA);
        m_grCursorM.addElement(m_prCursorMB);
        m_grCursorM.addElement(m_prCursorMW);

        // マウスカーソル
        m_prCursorMouse = new PrimitiveEx(2, 1024, 1);
        m_prCursorMouse.getColorArray()[0] = 16737843;
        int[] vertexMouse = { 0, 0, 0, 0, 0, 8000 };
        Array.Copy(vertexMouse, m_prCursorMouse.getVertexArray(), vertexMouse.Length);

        // 線路描画矢印
        m_prArrow = new PrimitiveEx(3, 1024, 1);
        m_prArrow.getColorArray()[0] = 16711680;
        // A flat triangle at z = 60 with its tip at x = 100 and its base at x = -50, spanning y
        // -40 to 40.
        int[] vertexArrow = { 100, 0, 60, -50, 40, 60, -50, -40, 60 };
        Array.Copy(vertexArrow, m_prArrow.getVertexArray(), vertexArrow.Length);

        // 選択範囲
        m_prSelectRegion = new PrimitiveEx(2, 1024, 4);
        m_prSelectRegion.getColorArray()[0] = 6710886;
        // One cell-sized square outline from (0,0) to (w,w) at z = 1.
        int w = m_swa[6];
        int[] vertexRegion =
        {
            0, 0, 1, w, 0, 1,
            w, 0, 1, w, w, 1,
            w, w, 1, 0, w, 1,
            0, w, 1, 0, 0, 1
        };
        Array.Copy(vertexRegion, m_prSelectRegion.getVertexArray(), vertexRegion.Length);

        // グリッド
        m_prGrid = new PrimitiveEx(4, 2048, 1);
        // A 4-by-4 square centered on the origin.
        int[] vertexGrid = { -2, -2, 0, 2, -2, 0, 2, 2, 0, -2, 2, 0 };
        Array.Copy(vertexGrid, m_prGrid.getVertexArray(), vertexGrid.Length);
        m_prGrid.getColorArray()[0] = 16711680;
    }

    /// <summary>ボタン割り当てを通常モードに設定する</summary>
    public void setBtnStrDef()
    {
        // Slots 0 to 11 get a key label and its action text.
        TUBtnMgr.setString(0, "ESC", "戻る");
        TUBtnMgr.setString(1, "F1", "停止");
        TUBtnMgr.setString(2, "F2", "低速");
        TUBtnMgr.setString(3, "F3", "高速");
        TUBtnMgr.setString(4, "F4", "詳細");
        TUBtnMgr.setString(5, "F5", "広域");
        TUBtnMgr.setString(6, "F6", "切替");
        TUBtnMgr.setString(7, "F7", "財務");
        TUBtnMgr.setString(8, "F8", "左回");
        TUBtnMgr.setString(9, "F9", "右回");
        TUBtnMgr.setString(10, "F10", "高空");
        TUBtnMgr.setString(11, "F11", "低空");
    }

    /// <summary>土地の買い</summary>
    public int[] buyTochi(int[] am, byte hori)
    {
        int mx, my;
        // am.Length 次の要素が存在しないなら終了
        for (int i = 0; i < am.Length; i += 2)
        {
            my = am[i];
            mx = am[i + 1];
            if (Map.isRoad(my, mx) != 0) // ホームも道として扱われる
            {
                continue;
            }

            // The building is removed before the price is read, and the tile type changes even
            // when the price later turns out to be 0.
            Building.remove(my, mx);
            long price = getPrice(my, mx);
            if (hori != 0)
            {
                setMapTyp(my, mx, 10, 1);
            }
            else
            {
                setMapTyp(my, mx, 7, 1);
            }

            // A zero price leaves the converted tile in place but books nothing.
            if (price == 0)
            {
                continue;
            }

            // The land value goes to m_la[7] and the excess over it to m_la[12]. For price 500 and
            // land value 300: m_la[7] += 300, m_la[12] += 200, and the fund drops by 500.
            long landValue = getLandValue_myx(my, mx);
            m_la[7] += landValue;
            m_la[12] += (price - landValue);
            addFund(-price);
        }

        // The same array comes back unchanged.
        return am;
    }

    /// <summary>地域を購入</summary>
    public void buyTochi()
    {
        // The full charge is m_sqwCost. The part returned by selectRegion goes to m_la[7] and the
        // rest to m_la[12].
        long a = selectRegion(m_iFY, m_iFX, m_swa[4], m_swa[5], 2);
        m_la[7] += a;
        m_la[12] += (m_sqwCost - a);
        addFund(-m_sqwCost);
    }

    /// <summary>地域を売却</summary>
    public void sellTochi()
    {
        // m_la[7] drops by the full cost while only 95% is refunded. For m_sqwCost = 1000 the fund
        // gains 950 and m_la[12] gains 50.
        selectRegion(m_iFY, m_iFX, m_swa[4], m_swa[5], -3);
        m_la[7] -= m_sqwCost;
        long a = m_sqwCost * 95 / 100;
        m_la[12] += (m_sqwCost - a);
        addFund(a);
    }

    /// <summary>列車を購入する</summary>
    public byte buyTrain()
    {
        return buyTrain_main(m_app.m_lvBuyTrain.m_pos, m_iBuyTrainCom + 1, m_app.m_lvTrainList.m_pos);
    }

    public byte buyTrain_main(int typ, int com, int num)
    {
        // The product is computed in long so the unit price times the count cannot overflow int.
        long a = TrainSpec.getPrice(typ) * (long)com;
        byte b, c;
        // Cash m_la[1] plus getAssets must cover the total. If not, the method returns 0 before
        // Train.add is called.
        if ((m_la[1] + getAssets()) < a)
        {
            c = 0;
        }
        else
        {
            // The cost is booked only when Train.add gives a non-negative result; then 1 is
            // returned.
            if (Train.add(num, typ, com, getYM()) >= 0)
            {
                m_lAssetsT += a;
                addFund(-a);
                b = 1;
            }
            else
            {
                b = 0;
            }

            c = b;
        }

        return c;
    }

    public void buyAssetsL(long l)
    {
        m_la[7] += l;
        addFund(-l);
    }

    public int getYM()
    {
        // Counts months from year 0. Year 2, month 3 gives 2*12 + 3 - 1 = 26.
        int a = m_iBeforeYear * 12 + m_iBeforeMonth - 1;
        return a;
    }

    public void sellTrain(int n)
    {
        // The value is read before Train.sell runs, so the train still exists when it is valued.
        long a = Train.getValue(n, getYM());
        m_lAssetsT -= a;
        // 80% of the value is refunded and the other 20% goes to m_la[12]. For a = 1000 the fund
        // gains 800 and m_la[12] gains 200.
        addFund(a * 8 / 10);
        m_la[12] += (a - a * 8 / 10);
        Train.sell(n);
    }

    /// <summary>費用の補正</summary>
    public void appropriateExpense(int v)
    {
        // The same amount is added to all three of m_sdwa[6], [7] and [8].
        m_sdwa[6] += v;
        m_sdwa[7] += v;
        m_sdwa[8] += v;
    }
    #region face
    /// <summary>キーの状態によるパラメータの決定</summary>
    public int checkArrowKey()
    {
        int[] a = null;
        int b, c;
        // Any arrow key or pending wheel count moves the arrow to the next direction available at
        // the current rail or branch point.
        if (CanvasEx.m_sbaKey[0] == 1 || CanvasEx.m_sbaKey[1] == 1 || CanvasEx.m_sbaKey[2] == 1 || CanvasEx.m_sbaKey[3] == 1 || m_iMouseWheel != 0)
        {
            // The wheel count moves one step toward zero per call, so a multi-notch scroll cycles
            // over several frames.
            m_iMouseWheel -= getSign(m_iMouseWheel);
            if (m_iArrowR >= 0)
            {
                // A non-negative m_iArrowR picks that rail's directions. Otherwise the branch
                // point at m_iIdx is used.
                a = Rail.getAllDVYX(m_iArrowR);
            }
            else
            {
                a = Rail.getAllDVYX(Bunki.m_z[m_iIdx], Bunki.m_y[m_iIdx], Bunki.m_x[m_iIdx]);
            }

            // a is a flat list of (y, x) pairs, and adding 2 steps past the current pair. For a of
            // length 6 with the current pair at 4, b becomes 6 and wraps to 0.
            b = TUJLib.searchIndex2(a, m_iArrowY, m_iArrowX) + 2;
            if (b == a.Length)
            {
                b = 0;
            }

            m_iArrowY = a[b];
            m_iArrowX = a[b + 1];
            m_bRepaint = 1;
        }

        // Returns 1 for confirm (key 4 or left click), -1 for cancel (key 5 or right button), and
        // 0 otherwise.
        if (CanvasEx.m_sbaKey[4] == 1 || isMouseClickL() != 0)
        {
            c = 1;
        }
        else if (CanvasEx.m_sbaKey[5] == 1 || TUBase.m_iMouseR == 1)
        {
            c = -1;
        }
        else
        {
            c = 0;
        }

        return c;
    }

    /// <summary>描画ブロック数の縦</summary>
    public int getPutSizeY()
    {
        // Integer division drops partial blocks. A height of 600 with block size 32 gives 18.
        int a = getHeight() / m_iBlockSize;
        return a;
    }

    /// <summary>描画ブロック数の横</summary>
    public int getPutSizeX()
    {
        int a = getWidth() / m_iBlockSize;
        return a;
    }
    #endregion
    #region face
    /// <summary>線路描画速度の加算</summary>　
    public void addRailSpd(int a)
    {
        int b;
        // The allowed range is b..c: 9..21 by default, or 3..100 when plugin 7 is active.
        int c = 21;
        b = 9;
        if (isPlugin(7) != 0)
        {
            c = 100;
            b = 3;
        }

        m_iRailSpd += a;
        // Going below the minimum wraps to the maximum, and going above the maximum wraps to the
        // minimum. Speed 9 with a = -1 becomes 8, which wraps to 21.
        if (a < 0)
        {
            if (m_iRailSpd < b)
            {
                m_iRailSpd = c;
            }
        }
        else if (m_iRailSpd > c)
        {
            m_iRailSpd = b;
        }
    }
    #endregion
    #region face
    /// <summary>通常モードでの汎用キー操作</summary>
    public int checkCursorKeyS(int ms)
    {
        short a;
        // Half the visible block count is the scroll step and also the margin kept from the map
        // edge.
        short b = (short)(getPutSizeY() / 2);
        a = (short)(getPutSizeX() / 2);
        int c;
        short d, e, f, g;
        // The & 3 test accepts either of the key's two low state bits, so a held key keeps
        // scrolling.
        if ((CanvasEx.m_sbaKey[0] & 3) != 0) // [↑]キーが押された
        {
            // Moves half a screen plus one, then clamps. With b = 10, Map.m_my = 100 and m_swa[4]
            // = 85, the new value 96 is clamped to 90.
            m_swa[4] += (short)(b + 1);
            if (m_swa[4] < (short)(Map.m_my - b))
            {
                d = m_swa[4];
            }
            else
            {
                d = (short)(Map.m_my - b);
            }

            m_swa[4] = d;
            m_bRepaint = 1;
        }

        if ((CanvasEx.m_sbaKey[1] & 3) != 0) // [↓]キーが押された
        {
            m_swa[4] -= (short)(b + 1);
            if (m_swa[4] > b)
            {
                e = m_swa[4];
            }
            else
            {
                e = b;
            }

            m_swa[4] = e;
            m_bRepaint = 1;
        }

        if ((CanvasEx.m_sbaKey[2] & 3) != 0) // [←]キーが押された
        {
            m_swa[5] -= (short)(a + 1);
            if (m_swa[5] > a)
            {
                f = m_swa[5];
            }
            else
            {
                f = a;
            }

            m_swa[5] = f;
            m_bRepaint = 1;
        }

        if ((CanvasEx.m_sbaKey[3] & 3) != 0) // [→]キーが押された
        {
            m_swa[5] += (short)(a + 1);
            if (m_swa[5] < (short)(Map.m_mx - a))
            {
                g = m_swa[5];
            }
            else
            {
                g = (short)(Map.m_mx - a);
            }

            m_swa[5] = g;
            m_bRepaint = 1;
        }

        // Turns the block position into scaled coordinates. The final multiply by 1000L is done in
        // long.
        m_la[17] = m_swa[4] * m_swa[6] * 1000L;
        m_la[15] = m_la[17];
        m_la[18] = m_swa[5] * m_swa[6] * 1000L;
        m_la[16] = m_la[18];
        m_sdwa[13] = m_swa[4] * m_swa[6];
        m_sdwa[14] = m_swa[5] * m_swa[6];
        if (CanvasEx.m_sbaKey[4] == 1 || isMouseClickL() != 0)
        {
            c = 1;
        }
        else if (CanvasEx.m_sbaKey[5] == 1 || TUBase.m_iMouseR == 1)
        {
            c = -1;
        }
        else
        {
            // Speed, zoom, 3D and m_sba[4] changes are handled only when neither confirm nor
            // cancel fired.
            if (CanvasEx.m_sbaKey[11] == 1)
            {
                changeStop();
            }

            // GetKeyState(16) < 0 means Shift is held. A middle click with Shift toggles stop, and
            // without Shift (see below) toggles 3D.
            if (m_iMouseM > 0 && Module1.GetKeyState(16) < 0)
            {
                m_iMouseM = 0;
                changeStop();
            }

            if (CanvasEx.m_sbaKey[12] == 1)
            {
                downSpeed();
            }

            if (CanvasEx.m_sbaKey[13] == 1)
            {
                upSpeed();
            }

            // With Shift held, every pending wheel count is used up as a speed change rather than
            // a zoom.
            while (Module1.GetKeyState(16) < 0 && m_iMouseWheel > 0) // [Shift]でズームアウトは馴染まない
            {
                m_iMouseWheel -= 1;
                downSpeed();
            }

            while (Module1.GetKeyState(16) < 0 && m_iMouseWheel < 0)
            {
                m_iMouseWheel += 1;
                upSpeed();
            }

            if ((CanvasEx.m_sbaKey[14] & 3) != 0) // [page up]が押された
            {
                // Keeps shrinking the block size until renewBlockSize returns nonzero, m_sba[5]
                // reaches 2, or the size would fall to 1.
                while (m_swa[2] > 1 && renewBlockSize(-1) == 0 && m_sba[5] < 2)
                {
                }

                m_bRepaint = 1;
            }

            if ((CanvasEx.m_sbaKey[15] & 3) != 0) // [page down]が押された
            {
                while (renewBlockSize(1) == 0 && m_sba[5] < 2)
                {
                }

                m_bRepaint = 1;
            }

            while (m_iMouseWheel > 0 && Module1.GetKeyState(16) >= 0)
            {
                m_iMouseWheel -= 1;
                // The step grows with the current size. m_swa[2] = 40 gives steps of 6.
                while (m_swa[2] > 1 && renewBlockSize(-(m_swa[2] / 8 + 1)) == 0 && m_sba[5] < 2)
                {
                }

                m_bRepaint = 1;
            }

            while (m_iMouseWheel < 0 && Module1.GetKeyState(16) >= 0)
            {
                m_iMouseWheel += 1;
                while (renewBlockSize(m_swa[2] / 8 + 1) == 0 && m_sba[5] < 2)
                {
                }

                m_bRepaint = 1;
            }

            if (CanvasEx.m_sbaKey[16] == 1)
            {
                change3D();
            }

            if (m_iMouseM > 0 && Module1.GetKeyState(16) >= 0)
            {
                m_iMouseM = 0;
                change3D();
            }

            if (CanvasEx.m_sbaKey[17] == 1)
            {
                // Cycles m_sba[4] through 0, 1, 2, 3 and back to 0.
                m_sba[4] = (sbyte)(m_sba[4] + 1);
                if (m_sba[4] == 4)
                {
                    m_sba[4] = 0;
                }

                m_bRepaint = 1;
            }

            c = 0;
        }

        return c;
    }
    #endregion
}
