/*
 * Queues outgoing messages that carry an email address, a mobile number and a priority. Enqq
 * stores a new record, Emsgqq reads a batch of unsent ones ordered by priority and then ID, and
 * Sended marks one as sent with a send time. All three go through DataHelper. A caller takes a
 * batch, delivers each message and passes it to Sended; a message not passed on stays unsent and
 * is read again in a later batch.
 */
using System;
using System.Collections.Generic;
using Meta.Data;
using Meta;

namespace Meta.Contents
{
    /// <summary>
    /// 消息队列
    /// </summary>
    public class Emsg
    {
        private int id;
        private string sendtime;
        private string subject;
        private string body;
        private string email;
        private string mob;
        private bool sent;
      
       
        /// <summary>
        /// id
        /// </summary>
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// 优先级
        /// </summary>
        public int Priority
        {
            get { return priority; }
            set { priority = value; }
        }
        /// <summary>
        /// 进入队列的时间
        /// </summary>
        public DateTime Entime
        {
            get { return entime; }
            set { entime = value; }
        }
        /// <summary>
        /// 发送时间
        /// </summary>
        public string Sendtime
        {
            get { return sendtime; }
            set { sendtime = value; }
        }
        /// <summary>
        /// 标题
        /// </summary>
        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }
        /// <summary>
        /// 内容
        /// </summary>
        public string Body
        {
            get { return body; }
            set { body = value; }
        }
        /// <summary>
        /// 电子邮件
        /// </summary>
        public string Email
        {
            get { return email; }
            set { email = value; }
        }
        /// <summary>
        /// 手机
        /// </summary>
        public string Mob
        {
            get { return mob; }
            set { mob = value; }
        }
        /// <summary>
        /// 发送状态
        /// </summary>
        public bool Sent
        {
            get { return sent; }
            set { sent = value; }
        }
        /// <summary>
        /// Defaults to construction time, so Enqq stamps the moment of queuing.
        /// </summary>
        DateTime entime=DateTime.Now;
        /// <summary>
        /// Default priority for a message built without one; Enqq always sets it from p.
        /// </summary>
        int priority=5;
      

      
        /// <summary>
        /// 入队
        /// </summary>
        /// <param name="subject"></param>
        /// <param name="body"></param>
        /// <param name="ems"></param>
        /// <param name="mob"></param>
        /// <param name="p"></param>
        public static void Enqq(string subject,string body,string ems,string mob,int p){
                    // Builds and saves a new unsent record in one step; Sendtime stays null until
                    // Sended.
                    DataHelper.Access(new Emsg
                    {
                        Body = body,
                        Email=ems,
                        Mob=mob,
                        Subject=subject,
                        Priority=p
                    }, ActionType.Add);
        }

        /// <summary>
        /// 出队
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public static List<Object> Emsgqq(int length)
        {
            // Only records whose sent column equals 0 are read, sorted by priority and then id.
            // Only the first page of length records is returned.
            Query query = new Query(typeof(Emsg));
            query.AddSort("priority");//优先级
            query.AddSort("id");
            query.AddParam("sent", 0);
            query.PageSize = length;
            query.PageIndex = 1;
            return DataHelper.GetList(query).List;
        }

        /// <summary>
        /// 发送成功
        /// </summary>
        /// <param name="esmg"></param>
        public static void Sended(Emsg esmg)
        {
            // Stamps the send time as text in the current culture's format, sets Sent, and saves
            // the whole record with an update.
            esmg.Sendtime = DateTime.Now.ToString();
            esmg.Sent = true;
            DataHelper.Access(esmg, ActionType.Update);
        }
    }
}
