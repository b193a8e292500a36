using System;
using System.Windows.Forms;
using System.Drawing;

namespace ScalesTerminal
{
    /// <summary>
    /// Класс перерасчета и установки положений и размеров контрола в форме или контроле,  для ресайзинга окон
    /// </summary>
    class LocSize
    {
        /// <summary>
        /// Основной контрол
        /// </summary>
        Control mControl;
        /// <summary>
        /// Контрол в котором требуется размещение, основной, но не модальный
        /// </summary>
        Control mParent;
        /// <summary>
        /// Форма в которой требуется размещение
        /// </summary>
        Form mForm;
        
        /// <summary>
        /// Двухкомпонентное число, исходное положение контрола
        /// </summary>
        System.Drawing.PointF StartLocation;
        /// <summary>
        /// Двухкомпонентное число, исходный размер контрола
        /// </summary>
        System.Drawing.PointF StartSize;
        /// <summary>
        /// Является ли данный контрол с текстом, для компенсации текста под размер
        /// </summary>
        bool isText = true;

        /// <summary>
        /// When this is non-empty, Resize() fits the font to this text instead of the control's
        /// current Text.
        /// </summary>
        String sText = "";
        /// <summary>
        /// Конструктор для контрола в контроле с текстом
        /// </summary>
        /// <param name="_Control">Контрол для подгонки</param>
        /// <param name="_isText">Является ли контрол с текстом?</param>
        /// <param name="_Parent">Контрол в котором выполняется подгонка</param>
        public LocSize(Control _Control, bool _isText, Control _Parent)
        {
            // mParent must be set before StartPosition, which reads its ClientSize.
            mParent = _Parent;
            StartPosition(_Control, mParent.ClientSize);
            mControl = _Control;
            isText = _isText;
        }
        /// <summary>
        /// Конструктор для контрола в контроле
        /// </summary>
        /// <param name="_Control">Контрол для подгонки</param>
        /// <param name="_sText">Является ли контрол с текстом, можно указать текст</param>
        /// <param name="_Parent">Контрол в котором выполняется подгонка</param>
        public LocSize(Control _Control, string _sText, Control _Parent)
        {
            mParent = _Parent;
            StartPosition(_Control, mParent.ClientSize);
            mControl = _Control;
            // isText keeps its default true, so font fitting applies to _sText.
            sText = _sText;
        }
        /// <summary>
        /// Конструктор для контрола в форме
        /// </summary>
        /// <param name="_Control">Контрол для подгонки</param>
        /// <param name="_isText">Является ли контрол с текстом?</param>
        /// <param name="_Parent">Контрол в котором выполняется подгонка</param>
        public LocSize(Control _Control, bool _isText, Form _Parent)
        {
            // Form-based instances are only moved and sized by Resize(string). Resize(float) does
            // nothing for them, because mParent stays null.
            mForm = _Parent;
            StartPosition(_Control, mForm.ClientSize);
            mControl = _Control;
            isText = _isText;
        }
        /// <summary>
        /// Рассчета положения начальных точек в процентах
        /// </summary>
        /// <param name="_Control">Контрол для подгонки</param>
        /// <param name="mSize">Начальный размер контейнера для подгонки</param>
        private void StartPosition(Control _Control, Size mSize)
        {
            // Location and size are kept as fractions of the container's client area. For example,
            // X=50 in a 200-wide container is 0.25 and becomes 100 at 400 wide. A zero client size
            // at construction gives infinity or NaN instead of an exception.
            StartLocation = new PointF((float)_Control.Location.X / (float)mSize.Width, (float)_Control.Location.Y / (float)mSize.Height);
            StartSize =     new PointF((float)_Control.Size.Width / (float)mSize.Width, (float)_Control.Size.Height / (float)mSize.Height);
        
        }
        /// <summary>
        /// Подгоняет квадрат, как "кнопка"
        /// </summary>
        public void ResizeSQR()
        {
            // Each constructor sets only one container, so checking mParent first does not change
            // the result.
            if (mParent != null)
            {
                // The side is the smaller of the scaled width and height. loc_y moves the square
                // down so its bottom matches the scaled rectangle's bottom. For example, with a
                // height of 100 and a width of 60, the side is 60 and y grows by 40.
                int size = Math.Min((int)(StartSize.X * mParent.ClientSize.Width), (int)(StartSize.Y * mParent.ClientSize.Height));
                int loc_y = (int)(StartLocation.Y * mParent.ClientSize.Height) + (int)(StartSize.Y * mParent.ClientSize.Height)- size;
                mControl.Location = new Point((int)(StartLocation.X * mParent.ClientSize.Width), loc_y);
                mControl.Size = new Size(size, size);
            }
            else if (mForm != null)
            { 
                int size = Math.Min((int)(StartSize.X * mForm.ClientSize.Width), (int)(StartSize.Y * mForm.ClientSize.Height));
                int loc_y = (int)(StartLocation.Y * mForm.ClientSize.Height) + (int)(StartSize.Y * mForm.ClientSize.Height) - size;
                mControl.Location = new Point((int)(StartLocation.X * mForm.ClientSize.Width), loc_y);
                mControl.Size = new Size(size, size);
            }
        }


        /// <summary>
        /// Возвращает контрол, привязанный к данному классу
        /// </summary>
        /// <returns></returns>
        public Control GetControl()
        {
             return mControl;
        }
        /// <summary>
        /// Сдвигает контрол на место, подгоняет размер контрола и текста
        /// </summary>
        public void Resize()
        {
            // An empty sText means the control's own Text is fitted.
            if (sText == "") Resize(mControl.Text);
            else Resize(sText);
        }
        /// <summary>
        /// Принудительное обновление
        /// </summary>
        public void Update()
        {
            mControl.Update();
        }
        /// <summary>
        /// Сдвигает контрол на место, подгоняет размер контрола и текста
        /// </summary>
        /// <param name="_str">Текст</param>
        public void Resize(string _str)
        {
                if (mForm != null)
                {
                    mControl.Location = new Point((int)(StartLocation.X * mForm.ClientSize.Width), (int)(StartLocation.Y * mForm.ClientSize.Height));
                    mControl.Size = new Size((int)(StartSize.X * mForm.ClientSize.Width), (int)(StartSize.Y * mForm.ClientSize.Height));
                }
                else if (mParent != null)
                {
                    mControl.Location = new Point((int)(StartLocation.X * mParent.ClientSize.Width), (int)(StartLocation.Y * mParent.ClientSize.Height));
                    mControl.Size = new Size((int)(StartSize.X * mParent.ClientSize.Width), (int)(StartSize.Y * mParent.ClientSize.Height));
                    // The font is fitted only for parent-based instances, and only when isText is
                    // set and the text is non-empty.
                    if (isText && (_str != ""))
                    {
                        Size minsize = TextRenderer.MeasureText(_str, mControl.Font);
                        // The scale is the tighter of the width and height ratios. For example, a
                        // 100x30 client with text measured at 200x20 gives 0.5, then 0.45 after
                        // the margin. The measurement uses the current font, so each call scales
                        // from the font the previous call left.
                        float min = Math.Min((float)mControl.ClientSize.Width / ((float)(minsize.Width)), (float)mControl.ClientSize.Height / ((float)(minsize.Height)));
                        min *= 0.9f;
                        try
                        {
                            // The Font constructor throws for a size that is zero, negative, NaN
                            // or infinite, for example when the font size is at most 1 or the
                            // control is tiny. That error is swallowed and the old font is kept.
                            mControl.Font = new Font(mControl.Font.Name, min * (mControl.Font.Size - 1), mControl.Font.Style, mControl.Font.Unit);
                        }
                        catch { }
                    }
                }
        }

        /// <summary>
        /// Сдвигает контрол на место, подгоняет размер
        /// </summary>
        /// <param name="_fontSize">Фиксированный размер</param>
        public void Resize(float _fontSize)
        {
            if (mParent != null)
            {
                mControl.Location = new Point((int)(StartLocation.X * mParent.ClientSize.Width), (int)(StartLocation.Y * mParent.ClientSize.Height));
                mControl.Size = new Size((int)(StartSize.X * mParent.ClientSize.Width), (int)(StartSize.Y * mParent.ClientSize.Height));
                // Only the size changes, so the family, style and unit of the current font are
                // kept.
                if (isText)
                        mControl.Font = new Font(mControl.Font.Name, _fontSize, mControl.Font.Style, mControl.Font.Unit);

            }
        }
    }
    /// <summary>
    /// Класс вызова формы ошибок
    /// </summary>
    class Errors
    {
        /// <summary>
        /// Вызов формы ошибок
        /// </summary>
        /// <param name="_message">Ошибка для отображения</param>
        /// <returns>Выбранное пользователем направление</returns>
        public static DialogResult ShowErrorDialog(string _message)
        {
            // The call is modal and blocks until the error form closes. It returns that form's
            // DialogResult.
            using (ErrorShow mForm = new ErrorShow(_message))
                return mForm.ShowDialog();
        }
    }
}
