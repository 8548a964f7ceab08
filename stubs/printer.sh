#!/usr/bin/env bash
# Stand-in for a printer: Debian's CUPS with cups-pdf, whose queue PDF becomes the default printer.
# Mono prints through CUPS; a printed log lands as a PDF file in the folder that cups-pdf's "Out"
# setting names (on Debian ~/PDF of the user who printed, /root/PDF for root).
set -e
missing=$(for p in cups printer-driver-cups-pdf; do dpkg -s "$p" >/dev/null 2>&1 || echo "$p"; done)
if [ -n "$missing" ]; then
	apt-get update
	DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends $missing
fi
lpstat -r 2>/dev/null | grep -q "is running" || cupsd
for i in $(seq 1 40); do lpstat -r 2>/dev/null | grep -q "is running" && break; sleep 0.5; done
lpstat -p PDF >/dev/null 2>&1 || lpadmin -p PDF -E -v cups-pdf:/ -m "$(lpinfo -m | grep -m 1 -i 'cups-pdf' | cut -d ' ' -f 1)"
lpadmin -d PDF
