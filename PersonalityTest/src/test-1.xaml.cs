/*
 * Runs a fifteen-question personality quiz on one page. The constructor builds the question list.
 * SetQuestion and SetRadioButton draw the question at index seriorNum, and rbtAns_Checked stores
 * the chosen option's score in anwserIntList. btnNex_Click and btnPre_Click move seriorNum and
 * redraw, so saved answers reappear checked when a question is revisited. After the last question,
 * GetResult sums the scores and replaces the question with a text chosen by score band;
 * PageTitle's text then marks result mode.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.ComponentModel;

namespace PersonalityTest
{
    public partial class test_1 : PhoneApplicationPage
    {
        /// <summary>
        /// Questions in display order; a question's index matches seriorNum.
        /// </summary>
        public List<Test> lstTest;
        public List<RadioButton> lsbRadioButton;
        /// <summary>
        /// One stored score per question, indexed by seriorNum; 0 means unanswered, which works
        /// because no option score is 0.
        /// </summary>
        public int[] anwserIntList;
        /// <summary>
        /// Zero-based index of the question on screen; it stays within 0..maxNum because btnPre is
        /// disabled at 0 and btnNex stops advancing at maxNum.
        /// </summary>
        public int seriorNum;
        public int seriorMax;
        /// <summary>
        /// Index of the last question, not a count: 15 questions give 14.
        /// </summary>
        public int maxNum = 14;

        /// <summary>
        /// 初始化参数
        /// </summary>
        public test_1()
        {
            // In each answer map the key is the score the option adds to the total and the value
            // is the option text; a question can hold at most six options, one per radio button.
            lstTest = new List<Test>();
            lstTest.Add(new Test() { question = "你更喜欢吃那种水果？", answer = new Dictionary<int, string>() {
                {2,"草莓"},{3,"苹果"},{5,"西瓜"},{10,"菠萝"},{15,"橘子"}}});
            lstTest.Add(new Test() { question = "你平时休闲经常去的地方？", answer = new Dictionary<int, string>() {
                {2,"郊外"},{3,"电影院"},{5,"公园"},{10,"商场"},{15,"酒吧"},{20,"练歌房"}}});
            lstTest.Add(new Test() { question = "你认为容易吸引你的人是？", answer = new Dictionary<int, string>() {
                {2,"有才气的人"},{3,"依赖你的人"},{5,"优雅的人"},{10,"善良的人"},{15,"性情豪放的人"}}});
            lstTest.Add(new Test() { question = "如果你可以成为一种动物，你希望自己是哪种？", answer = new Dictionary<int, string>() {
                {2,"猫"},{3,"马"},{5,"大象"},{10,"猴子"},{15,"狗"},{20,"狮子"}}});
            lstTest.Add(new Test() { question = "天气很热，你更愿意选择什么方式解暑？", answer = new Dictionary<int, string>() {
                {5,"游泳"},{10,"喝冷饮"},{15,"开空调"}}});
            lstTest.Add(new Test() { question = "如果必须与一个你讨厌的动物或昆虫在一起生活，你能容忍哪一个？", answer = new Dictionary<int, string>() {
                {2,"蛇"},{5,"猪"},{10,"老鼠"},{15,"苍蝇"}}});
            lstTest.Add(new Test() { question = "你喜欢看哪类电影、电视剧？", answer = new Dictionary<int, string>() {
                {2,"悬疑推理类"},{3,"童话神话类"},{5,"自然科学类"},{10,"伦理道德类"},{15,"战争枪战类"}}});
            lstTest.Add(new Test() { question = "以下哪个是你身边必带的物品？", answer = new Dictionary<int, string>() {
                {1,"打火机"},{2,"口红"},{3,"记事本"},{5,"纸巾"},{10,"手机"}}});
            lstTest.Add(new Test() { question = "你出行时喜欢坐什么交通工具？", answer = new Dictionary<int, string>() {
                {2,"火车"},{3,"自行车"},{5,"汽车"},{10,"飞机"},{15,"步行"}}});
            lstTest.Add(new Test() { question = "以下颜色你更喜欢哪种？", answer = new Dictionary<int, string>() {
                {2,"紫"},{3,"黑"},{5,"蓝"},{8,"白"},{12,"黄"},{15,"红"}}});
            lstTest.Add(new Test() { question = "下列运动中挑选一个你最喜欢的（不一定擅长）？", answer = new Dictionary<int, string>() {
                {2,"瑜珈"},{3,"自行车"},{5,"乒乓球"},{8,"拳击"},{10,"足球"},{15,"蹦极"}}});
            lstTest.Add(new Test() { question = "如果你拥有一座别墅，你认为它应当建立在哪里？", answer = new Dictionary<int, string>() {
                {2,"湖边"},{3,"草原"},{5,"海边"},{10,"森林"},{15,"城中区"}}});
            lstTest.Add(new Test() { question = "你更喜欢以下哪种天气现象？", answer = new Dictionary<int, string>() {
                {2,"雪"},{3,"风"},{5,"雨"},{10,"雾"},{15,"雷电"}}});
            lstTest.Add(new Test() { question = "你希望自己的窗口在一座30层大楼的第几层？", answer = new Dictionary<int, string>() {
                {2,"七层"},{3,"一层"},{5,"二十三层"},{10,"十八层"},{15,"三十层"}}});
            lstTest.Add(new Test() { question = "你认为自己更喜欢在以下哪一个城市中生活？", answer = new Dictionary<int, string>() {
                {1,"丽江"},{3,"拉萨"},{5,"昆明"},{8,"西安"},{10,"杭州"},{15,"北京"}}});
            // Fifteen slots, one per question, covering indices 0 through maxNum.
            anwserIntList = new int[15];
            InitializeComponent();

            //对象放置数据
            lsbRadioButton = new List<RadioButton>();
            // The order of this list fixes placement: the nth answer entry goes to the nth button.
            lsbRadioButton.Add(rbtAns1);
            lsbRadioButton.Add(rbtAns2);
            lsbRadioButton.Add(rbtAns3);
            lsbRadioButton.Add(rbtAns4);
            lsbRadioButton.Add(rbtAns5);
            lsbRadioButton.Add(rbtAns6);
            // Sets all 15 slots to 0 (unanswered), looping over 0..maxNum inclusive.
            for (int i = 0; i <= maxNum; i++)
            {
                anwserIntList[i] = 0;
            }
        }

        /// <summary>
        /// 修改题目与答案
        /// </summary>
        /// <param name="t"></param>
        private void SetQuestion(Test t)
        {
            // n counts the options placed so far, so it is also the index of the next button to
            // fill.
            int n = 0;
            tbkId.Text = (seriorNum + 1).ToString();
            tbkQuestion.Text = t.question;
            foreach (var v in t.answer)
            {
                SetRadioButton(lsbRadioButton[n], v.Key, v.Value);
                n++;
            }
            // Hides buttons left over from a question with more options; for example, after a
            // six-option question, a five-option one hides the sixth button.
            for (; n < 6; n++)
            {
                lsbRadioButton[n].Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Shows option text n with score s on button r; the score goes into Tag so rbtAns_Checked
        /// can read it back.
        /// </summary>
        private void SetRadioButton(RadioButton r, int s, string n)
        {
            r.Content = n;
            r.Tag = s;
            r.Visibility = Visibility.Visible;
            // Restores a saved choice: the button whose score equals the stored answer is checked
            // and the others are cleared; a stored 0 matches none.
            if (s == anwserIntList[seriorNum])
            {
                r.IsChecked = true;
            }
            else
            {
                r.IsChecked = false;
            }
            // The Next label and the Previous enable state depend only on seriorNum, so they are
            // refreshed with each button; on the last question Next reads as finish.
            if (seriorNum == maxNum)
            {
                btnNex.Content = "完成";
            }
            else
            {
                btnNex.Content = "下一题";
            }
            // Disabling at index 0 keeps btnPre_Click from moving seriorNum below 0.
            if (seriorNum == 0)
            {
                btnPre.IsEnabled = false;
            }
            else
            {
                btnPre.IsEnabled = true;
            }
        }

        /// <summary>
        /// 计算得分讲评
        /// </summary>
        private void GetResult()
        {
            int result = 0;
            // Total of all fifteen scores; with the option tables above it ranges from 31 (lowest
            // option everywhere) to 230 (highest everywhere).
            foreach (var v in anwserIntList)
            {
                result += v;
            }
            // btnNex_Click compares against this title text to know the result is showing, so the
            // two strings must stay identical.
            PageTitle.Text = "测试结果";
            tbkQuestion.Height = 400;
            for (int i = 0; i < 6; i++)
            {
                lsbRadioButton[i].Visibility = Visibility.Collapsed;
            }
            btnPre.Visibility = Visibility.Collapsed;
            btnNex.Content = "结束测试";
            // Bands are tested from the highest down, so each branch covers its threshold up to
            // the next one: a total of 150 fails 180, passes 140 and gets the second text, and any
            // total under 40 falls to the last.
            if (result >= 180)
            {
                tbkQuestion.Text = "意志力强，头脑冷静，有较强的领导欲，事业心强，不达目的不罢休。\n外表和善，内心自傲，对有利于自己的人际关系比较看重，有时显得性格急噪，咄咄逼人，得理不饶人，不利于自己时顽强抗争，不轻易认输。思维理性，对爱情和婚姻的看法很现实，对金钱的欲望一般。";
            }
            else if (result >= 140)
            {
                tbkQuestion.Text = "聪明，性格活泼，人缘好，善于交朋友，心机较深。事业心强，渴望成功。思维较理性，崇尚爱情，但当爱情与婚姻发生冲突时会选择有利于自己的婚姻。金钱欲望强烈。";
            }
            else if (result >= 100)
            {
                tbkQuestion.Text = "爱幻想，思维较感性，以是否与自己投缘为标准来选择朋友。性格显得较孤傲，有时较急噪，有时优柔寡断。事业心较强，喜欢有创造性的工作，不喜欢按常规办事。性格倔强，言语犀利，不善于妥协。崇尚浪漫的爱情，但想法往往不切合实际。金钱欲望一般。";
            }
            else if (result >= 70)
            {
                tbkQuestion.Text = "好奇心强，喜欢冒险，人缘较好。事业心一般，对待工作，随遇而安，善于妥协。善于发现有趣的事情，但耐心较差，敢于冒险，但有时较胆小。渴望浪漫的爱情，但对婚姻的要求比较现实。不善理财。";
            }
            else if (result >= 40)
            {
                tbkQuestion.Text = "性情温良，重友谊，性格塌实稳重，但有时也比较狡黠。事业心一般，对本职工作能认真对待，但对自己专业以外事物没有太大兴趣，喜欢有规律的工作和生活，不喜欢冒险，家庭观念强，比较善于理财。";
            }
            else
            {
                tbkQuestion.Text = "散漫，爱玩，富于幻想。聪明机灵，待人热情，爱交朋友，但对朋友没有严格的选择标准。事业心较差，更善于享受生活，意志力和耐心都较差，我行我素。有较好的异性缘，但对爱情不够坚持认真，容易妥协。没有财产观念。";
            }
        }

        /// <summary>
        /// 开始测试
        /// </summary>
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // seriorNum starts at 0, so the first question is shown.
            SetQuestion(lstTest[0]);
        }

        /// <summary>
        /// 切换下一题
        /// </summary>
        private void btnNex_Click(object sender, RoutedEventArgs e)
        {
            // Result mode is tested first, so on a finished test Next asks to exit instead of
            // checking answers; OK returns to the previous page.
            if (this.PageTitle.Text == "测试结果")
            {
                MessageBoxResult m = MessageBox.Show("测试完成，是否退出？\n退出后已输入的结果不能保存！", "退出测试", MessageBoxButton.OKCancel);
                if (m == MessageBoxResult.OK)
                {
                    this.NavigationService.GoBack();
                }
            }
            else if (anwserIntList[seriorNum] == 0)
            {
                // A 0 in the slot means no option was checked for this question.
                MessageBox.Show("您还没有进行选择！");
            }
            else if (seriorNum == maxNum)
            {
                // On the last question the result is shown only after the user confirms; Cancel
                // leaves the question on screen.
                MessageBoxResult m = MessageBox.Show("测试已完成，是否查看结果？", "完成测试", MessageBoxButton.OKCancel);
                if (m == MessageBoxResult.OK)
                {
                    GetResult();
                }
            }
            else
            {
                seriorNum++;
                // Progress is the percentage of questions passed, using integer division: moving
                // to index 1 gives 100*1/14 = 7, and to index 14 gives 100. The bar only rises, so
                // going back and then forward again does not lower it.
                if (psbNow.Value < 100 * seriorNum / maxNum)
                {
                    psbNow.Value = 100 * seriorNum / maxNum;
                }
                SetQuestion(lstTest[seriorNum]);
            }
        }

        /// <summary>
        /// 切换上一题
        /// </summary>
        private void btnPre_Click(object sender, RoutedEventArgs e)
        {
            // The earlier answer is kept in anwserIntList and reappears checked when SetQuestion
            // redraws.
            seriorNum--;
            SetQuestion(lstTest[seriorNum]);
        }

        /// <summary>
        /// 选择答案
        /// </summary>
        private void rbtAns_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton r = (RadioButton)sender;
            // Tag holds the option's score, set by SetRadioButton and unboxed here as int; it
            // overwrites any earlier choice for this question.
            anwserIntList[seriorNum] = (int)r.Tag;
        }

        /// <summary>
        /// 未完成测试时返回
        /// </summary>
        private void PhoneApplicationPage_BackKeyPress(object sender, CancelEventArgs e)
        {
            MessageBoxResult m = MessageBox.Show("测试正在进行中，是否退出？\n退出后已输入的结果不能保存！", "退出测试", MessageBoxButton.OKCancel);
            // Cancelling the back navigation keeps the user on the quiz; with OK the navigation
            // proceeds and the answers, held only in this page's fields, are lost.
            if (m != MessageBoxResult.OK)
            {
                e.Cancel = true;
            }
        }
    }
}
