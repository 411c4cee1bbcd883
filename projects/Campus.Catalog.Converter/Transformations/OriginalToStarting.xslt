<?xml version="1.0" encoding="utf-8"?>
<!--
  Книга тестов (TOriginalToStarting): вопросы старого теста (NorlavexManyFromMany: Question, Answer) и заголовок TestHeader ->
  HTML-документ, который Word сохраняет как "промежуточные вопросы.doc"/"итоговые вопросы.doc". Документ - по шаблону,
  который читает TScormDocConverter: таблица заголовка продукта, затем на каждый вопрос заголовок, таблица атрибутов
  (тип 1 - один правильный ответ, 2 - несколько), пустой абзац и таблица вопроса (строка вопроса, строки "признак правильности | ответ").
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:key name="answers" match="Answer" use="NodeID" />

  <xsl:template match="/*">
    <html>
      <head>
        <meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
        <title><xsl:value-of select="TestHeader/TPCode" /></title>
      </head>
      <body>
        <table border="1">
          <tr><td>дисциплина</td><td><xsl:value-of select="TestHeader/DiscipName" /></td></tr>
          <tr><td>код дисциплины</td><td><xsl:value-of select="TestHeader/DiscipCode" /></td></tr>
          <tr><td>код продукта</td><td><xsl:value-of select="TestHeader/TPCode" /></td></tr>
          <tr><td>описание</td><td><xsl:value-of select="TestHeader/Comments" /></td></tr>
        </table>
        <xsl:for-each select="Question">
          <h1>Вопрос <xsl:value-of select="position()" /></h1>
          <table border="1">
            <tr>
              <td>тип</td>
              <td>
                <xsl:choose>
                  <xsl:when test="count(key('answers', NodeID)[IsRight = 'true']) &gt; 1">2</xsl:when>
                  <xsl:otherwise>1</xsl:otherwise>
                </xsl:choose>
              </td>
            </tr>
            <tr><td>вес</td><td>1</td></tr>
          </table>
          <!-- таблицы разделены абзацем, иначе в документе Word они сливаются в одну -->
          <p>&#160;</p>
          <table border="1">
            <tr><td colspan="2"><xsl:value-of select="QuestionText" /></td></tr>
            <xsl:for-each select="key('answers', NodeID)">
              <xsl:sort select="Position" data-type="number" />
              <tr>
                <td><xsl:choose><xsl:when test="IsRight = 'true'">+</xsl:when><xsl:otherwise>&#160;</xsl:otherwise></xsl:choose></td>
                <td><xsl:value-of select="AnswerText" /></td>
              </tr>
            </xsl:for-each>
          </table>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
